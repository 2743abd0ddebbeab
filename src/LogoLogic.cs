using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Behaviour of the Logo scene: shows the logo for a moment, then moves on to the scene named in
/// AppSettings, the only way that scene is reached.
/// </summary>
public class LogoLogic : MonoBehaviour
{
    public float logoDuration = 2f;

    void Start()
    {
        Invoke("LeaveLogo", logoDuration);
    }

    void LeaveLogo()
    {
        SceneManager.LoadScene(AppSettings.AfterLogoScene);
    }

    /// <summary>
    /// Settings that hold for every quality level.
    /// </summary>
    public static void QualitySettingPresets()
    {
        Application.targetFrameRate = 60;
    }

    public static void SetQualityGeneration(int qualityLevel, BlendWeights blendWeights)
    {
        QualitySettings.SetQualityLevel(qualityLevel, true);
        QualitySettings.blendWeights = blendWeights;
    }
}
