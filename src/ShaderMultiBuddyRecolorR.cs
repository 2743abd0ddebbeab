/*
 * Collects its renderers on the first ManualUpdate and writes both colours into each through one
 * reused property block, so a colour changed later shows only after ManualUpdate runs again.
 */
using UnityEngine;

/// <summary>
/// Like ShaderBuddyRecolorR, for every renderer on this object and its children, hidden ones too.
/// </summary>
public class ShaderMultiBuddyRecolorR : MonoBehaviour {

    public Color color = Color.white;
    public Color shadingColor = Color.gray;

    private Renderer[] renderers;
    private MaterialPropertyBlock propertyBlock;

    void Start () {
        ManualUpdate();
    }

    public void ManualUpdate () {
        // The set of renderers is fixed at that first call, so renderers added later are never
        // recoloured.
        if (renderers == null) {
            renderers = GetComponentsInChildren<Renderer>(true);
            propertyBlock = new MaterialPropertyBlock();
        }

        for (int i = 0; i < renderers.Length; i++) {
            // A renderer destroyed since then compares equal to null and is skipped.
            if (renderers[i] != null) {
                renderers[i].GetPropertyBlock(propertyBlock);
                propertyBlock.SetColor("_Color", color);
                propertyBlock.SetColor("_ShadingColor", shadingColor);
                renderers[i].SetPropertyBlock(propertyBlock);
            }
        }
    }

}
