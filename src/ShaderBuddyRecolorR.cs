using UnityEngine;

/// <summary>
/// Recolours its renderer through a property block: the shader paints the sprite's red channel
/// with color and its shading with shadingColor. Applied at Start and on each ManualUpdate.
/// </summary>
public class ShaderBuddyRecolorR : MonoBehaviour {

    public Color color = Color.white;
    public Color shadingColor = Color.gray;

    private Renderer mRenderer;
    private MaterialPropertyBlock propertyBlock;

    void Start () {
        ManualUpdate();
    }

    public void ManualUpdate () {
        if (mRenderer == null) {
            mRenderer = GetComponent<Renderer>();
            propertyBlock = new MaterialPropertyBlock();
        }

        if (mRenderer != null) {
            mRenderer.GetPropertyBlock(propertyBlock);
            propertyBlock.SetColor("_Color", color);
            propertyBlock.SetColor("_ShadingColor", shadingColor);
            mRenderer.SetPropertyBlock(propertyBlock);
        }
    }

}
