using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using UnityEngine.Audio;

public class SettingsWindow : MonoBehaviour, IAndroidBackButtonHandler
{
    public static string sfxLevelPPKey = "SFX_LEVEL_PPKEY";
    public static string musicLevelPPKey = "MUSIC_LEVEL_PPKEY";
    public AudioMixer masterMixer;
    public Slider sfxSlider;
    public Slider musicSlider;

    private void OnEnable()
    {
        AndroidBackButtonListener.NotifyMe( this );

        Analytics.CustomEvent( "OpenedSettingsWindow" );

        if( sfxSlider != null )
        {
            sfxSlider.value = GetStoredSfxLevel();
            sfxSlider.onValueChanged.AddListener( OnSfxSliderChanged );
        }
        else
        {
            Debug.Log( "No SFX Slider detected in SettingsWindow. (This may be intentional on old projects)", this );
        }

        if( musicSlider != null )
        {
            musicSlider.value = GetStoredMusicLevel();
            musicSlider.onValueChanged.AddListener( OnMusicSliderChanged );
        }
        else
        {
            Debug.Log( "No Music Slider detected in SettingsWindow. (This may be intentional on old projects)", this );
        }
    }

    private void OnDisable()
    {
        AndroidBackButtonListener.RemoveMe( this );

        if( sfxSlider != null )
        {
            sfxSlider.onValueChanged.RemoveListener( OnSfxSliderChanged );
        }

        if( musicSlider )
        {
            musicSlider.onValueChanged.RemoveListener( OnMusicSliderChanged );
        }

        SaveSettings();
    }

    public void HandleAndroidBackButton()
    {
        gameObject.SetActive( false );
    }

    public static float GetStoredSfxLevel()
    {
        // Clamp 0-1 for anyone who might mess with source code:
        float sfxLevel = PlayerPrefs.GetFloat( sfxLevelPPKey, 1f );
        sfxLevel = Mathf.Clamp01( sfxLevel );
        return sfxLevel;
    }

    public static float GetStoredMusicLevel()
    {
        // Clamp 0-1 for anyone who might mess with source code:
        float musicLevel = PlayerPrefs.GetFloat( musicLevelPPKey, 1f );
        musicLevel = Mathf.Clamp01( musicLevel );
        return musicLevel;
    }

    public void OnSfxSliderChanged( float newValue )
    {
        masterMixer.SetFloat( "sfxLevel", VolumeConverter.LinearToDecibel( newValue ) );
    }

    public void OnMusicSliderChanged( float newValue )
    {
        masterMixer.SetFloat( "musicLevel", VolumeConverter.LinearToDecibel( newValue ) );
    }

    public void SaveSettings()
    {
        Debug.Log( "Save Settings" );
        if( sfxSlider != null )
        {
            PlayerPrefs.SetFloat( sfxLevelPPKey, sfxSlider.value );
        }

        if( musicSlider != null )
        {
            PlayerPrefs.SetFloat( musicLevelPPKey, musicSlider.value );
        }
    }

    public void OpenFacebookPage()
    {
        ReportAnalytics( "Facebook" );
        Application.OpenURL( "https://www.facebook.com/Zenvotia/" );
    }

    public void OpenSupportPage()
    {
        ReportAnalytics( "Support" );

        // Add bundle id, platform and language to url
        string scene = SceneManager.GetActiveScene().name;
        string url = "http://www.zenvotia.example/support?app=" + AppSettings.GetAppIdForUrl() + "_" + Application.platform + "&lang=" + Localization.Instance.CurrentLanguage + "&scene=" + scene;
        Debug.Log( url );
        Application.OpenURL( url );
    }

    public void OpenPrivacyPolicyPage()
    {
        ReportAnalytics( "PrivacyPolicy" );
        Application.OpenURL( "http://se.zenvotia.example/privacypolicy" );
    }

    public void OpenRateUsPage()
    {
        string url = null;

        #if UNITY_IOS && !UNITY_EDITOR
        url = "https://itunes.apple.com/se/app/" + AppSettings.GetAppNameForUrl() + "/id" + AppSettings.GetAppIdForUrl() + "?mt=8&uo=4";
        #elif UNITY_ANDROID
        url = "https://play.google.com/store/apps/details?id=" + Application.identifier;
        #elif UNITY_STANDALONE_OSX && !UNITY_EDITOR
        url = "https://itunes.apple.com/us/app/" + AppSettings.GetAppNameForUrl() + "/id" + AppSettings.GetAppIdForUrl() + "?mt=34&uo=4";
        #endif

        if( url != null && url.Length > 0 )
        {
            ReportAnalytics( "RateUs" );
            Application.OpenURL( url );
        }
    }

    public void OpenZenvotiaPage()
    {
        ReportAnalytics( "Zenvotia" );
        if( Localization.Instance.CurrentLanguage == SystemLanguage.Swedish )
        {
            Application.OpenURL( "http://se.zenvotia.example" );
        }
        else
        {
            Application.OpenURL( "http://www.zenvotia.example" );
        }
    }

    private void ReportAnalytics( string openedPage )
    {
        AnalyticsBase.SimpleEvent( "OpenedWebPageFromSettings", "Page", openedPage );
    }
}
