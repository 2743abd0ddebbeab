using UnityEngine;

public enum AppSuffix { NONE, AMAZON, KINDLE }

public class AppSettings : ScriptableObject
{
    /// <summary>
    /// The scene transitions to once within Logo
    /// </summary>
    public string afterLogoScene;
    public string baseAppID;
    public string humanReadableAppID;
    [Tooltip("While set to true the AudioManager will live on after the menu scene.")]
    public bool usesAudioManager = true;

    private static AppSettings instance;

    public static BaseComponentVersionData BaseComponentVersionData = null;
    /// <summary>
    /// Use this to differentiate the builds between Amazon or Kindle
    /// </summary>
    public AppSuffix appSuffix;
    /// <summary>
    /// This url points to the rate me page for Apple.
    /// </summary>
    public string appleRateUsUrl;
    /// <summary>
    /// This url points to the rate me page for Windows 10.
    /// </summary>
    public string win10RateUsUrl;

    private static AppSettings Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<AppSettings>("APP_SETTINGS");
            }
            return instance;
        }
    }

    // Scene after Logo scene
    public static string AfterLogoScene { get { return Instance.afterLogoScene; } }

    public static string BaseAppID { get { return Instance.baseAppID; } }

    public static string HumanReadableAppID { get { return Instance.humanReadableAppID; } }

    public static AppSuffix AppSuffix { get { return Instance.appSuffix; } }

    public static bool UsesAudioManager { get { return Instance.usesAudioManager; } }

    public static Platform DetectPlatform ()
	{
		Platform platform = Platform.Unknown;
		
		#if UNITY_IOS
		platform = Platform.Apple;
		#endif

		#if UNITY_ANDROID
		platform = Platform.Android;
		#endif
		
		#if UNITY_WSA_10_0
		platform = Platform.WSA;
		#endif
		
		#if UNITY_TIZEN
		platform = Platform.Tizen;
		#endif
		return platform;
	}

    public static string GetAppIdForUrl()
    {
        return Instance.baseAppID + "_" + Instance.humanReadableAppID;
    }

    public static string GetRateUsUrl()
    {
        string url = null;
        if (AppSuffix == AppSuffix.AMAZON)
        {
            url = "http://www.amazon.com/gp/mas/dl/android?p=" + Application.identifier;
        }
        else
        {
            url = "https://play.google.com/store/apps/details?id=" + Application.identifier;
        }
        return url;
    }
}
