using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Exposes the tiling and offset vectors of several textures of its renderer's material (the
/// "_ST" properties the callers name: tiling in xy, offset in zw), read and written through the
/// renderer's property block. Each starts from the material's own tiling and offset.
/// </summary>
public class AnimateMultipleExposedUV : MonoBehaviour {

    public string[] textureProperties;

    private Renderer mRenderer;
    private MaterialPropertyBlock propertyBlock;
    private HashSet<string> seededProperties = new HashSet<string>();

    public Vector4 GetTexturePropertyBlock (string propertyName) {
        ReadPropertyBlock(propertyName);
        return propertyBlock.GetVector(propertyName);
    }

    public void SetTexturePropertyBlock (string propertyName, Vector4 tilingAndOffset) {
        ReadPropertyBlock(propertyName);
        propertyBlock.SetVector(propertyName, tilingAndOffset);
        mRenderer.SetPropertyBlock(propertyBlock);
    }

    /// <summary>
    /// Reads the renderer's block into propertyBlock, giving a texture the material's values the
    /// first time it is asked for.
    /// </summary>
    private void ReadPropertyBlock (string propertyName) {
        if (mRenderer == null) {
            mRenderer = GetComponent<Renderer>();
            propertyBlock = new MaterialPropertyBlock();
        }

        mRenderer.GetPropertyBlock(propertyBlock);

        if (seededProperties.Add(propertyName)) {
            string textureName = propertyName.Substring(0, propertyName.Length - "_ST".Length);
            Material material = mRenderer.sharedMaterial;
            Vector2 tiling = material != null ? material.GetTextureScale(textureName) : Vector2.one;
            Vector2 offset = material != null ? material.GetTextureOffset(textureName) : Vector2.zero;
            propertyBlock.SetVector(propertyName, new Vector4(tiling.x, tiling.y, offset.x, offset.y));
            mRenderer.SetPropertyBlock(propertyBlock);
        }
    }

}
