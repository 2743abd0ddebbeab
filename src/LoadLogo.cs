/*
 * Applies quality presets and loads the Logo scene, on Start unless gotoLogoOnStart is off, or
 * from any caller through GoToLogo.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadLogo : MonoBehaviour
{
    public bool gotoLogoOnStart = true;

    void Start() {
        if (gotoLogoOnStart) {
            GoToLogo();
        }
    }

    public static void GoToLogo ()
    {
        LogoLogic.QualitySettingPresets();
        LogoLogic.SetQualityGeneration(2, BlendWeights.FourBones);
        SceneManager.LoadScene("Logo");
    }
}
