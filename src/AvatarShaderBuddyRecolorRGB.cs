using UnityEngine;

/// <summary>
/// Recolours an avatar item's renderers through their property blocks: the shader paints the
/// sprite's red, green and blue channels with colors[0], [1] and [2]. recolorable[i] says whether
/// renderers[i] takes them; the others get their property block cleared.
/// </summary>
public class AvatarShaderBuddyRecolorRGB : MonoBehaviour {

    public SpriteRenderer[] renderers;
    public Color32[] colors;
    public bool[] recolorable;

    private static readonly string[] channelColorNames = new string[] { "_ColorR", "_ColorG", "_ColorB" };

    private MaterialPropertyBlock propertyBlock;

    public void UpdatePropertBlock () {
        if (renderers == null) {
            return;
        }

        if (propertyBlock == null) {
            propertyBlock = new MaterialPropertyBlock();
        }

        for (int i = 0; i < renderers.Length; i++) {
            if (renderers[i] == null) {
                continue;
            }

            propertyBlock.Clear();
            // Flags missing past the end of recolorable count as not recolorable.
            if (recolorable != null && i < recolorable.Length && recolorable[i] && colors != null) {
                for (int c = 0; c < channelColorNames.Length && c < colors.Length; c++) {
                    propertyBlock.SetColor(channelColorNames[c], colors[c]);
                }
            }
            renderers[i].SetPropertyBlock(propertyBlock);
        }
    }

}
