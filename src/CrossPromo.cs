/*
 * Shows a cross-promotion button in the lobby's start state after asking a web service what to
 * display. Start hides the button and, only when online, starts CheckWithServerHowToProceed, whose
 * response status picks the path: 204 shows the plain button, 200 takes the body as a campaign ID,
 * and 303 loads an override icon from the Location header. A campaign ID that differs from the one
 * stored in PlayerPrefs puts the button's animator into notification mode. Opening the page stores
 * the ID, which ends that mode on later runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class CrossPromo : MonoBehaviour{

    public Image buttonGraphics;
    public GameObject buttonObject;
    public Lobby lobby;

    /// <summary>
    /// Empty means no campaign; it is read from PlayerPrefs in Start and replaced by a 204 or 200
    /// response.
    /// </summary>
    private string currentCampaignID;

    private const string overrideIconFileName = "OverrideButtonXP";
    /// <summary>
    /// In what PlayerPrefs key are we keeping track of the last campaign 
    /// we have shown in notification mode.
    /// </summary>
    private const string notificationPPKey = "XP_Notification";
    /// <summary>
    /// Holds the icon URL whose image is cached on disk under overrideIconFileName, so a repeat URL
    /// can skip the download.
    /// </summary>
    private const string overrideIconPPKey = "XP_OverrideIcon";

    private const string iconBaseURL = "http://xp.crosspromo.example/icon2?app=";
    private const string pageBaseURL = "http://xp.crosspromo.example/?app=";
    private const string serviceBaseURL = "http://xp.crosspromo.example/fbutton?app=";
    /// <summary>
    /// Set only when Start takes the connected branch.
    /// </summary>
    private string pageUrl;
    private string serviceUrl;

    /// <summary>
    /// Values match HTTP status codes so a parsed integer can be cast straight to this enum;
    /// INVALID is the fallback when no status could be read.
    /// </summary>
    enum StatusCode { INVALID = 0, NO_CAMPAIGN = 204, OK = 200, SEE_OTHER = 303, NOT_FOUND = 404 };
    const float BUTTON_SPAM_TIME = 2f;

    Animator animator;
    float _timeUntilNextAllowedClick = -1;
    void Awake () {
        // Fetched in Awake so it is ready for ShowNotification, which the Start coroutines call.
        animator = buttonObject.GetComponent<Animator>();
    }

    // Use this for initialization
    void Start () {
        buttonObject.SetActive(false);

        // The server is asked only when online and the lobby is in its start state; otherwise the
        // button stays hidden.
        if (HasConnection() && lobby.currentSceneState.Equals(StartSceneStates.Start))
        {
            // On the 303 path this stored value is kept, so NotificationCheck compares the stored
            // ID with itself and shows no notification.
            currentCampaignID = PlayerPrefs.GetString(notificationPPKey, string.Empty);
            pageUrl = BuildURL(pageBaseURL);

            StartCoroutine(CheckWithServerHowToProceed());
        }
        else {
            Debug.Log("no Connection OR returning from game selection scene");
        }

	}

    IEnumerator CheckWithServerHowToProceed()
    {
        serviceUrl = BuildURL(serviceBaseURL);
        Debug.Log("Checking with service at: " + serviceUrl);
        WWW www = new WWW(serviceUrl);

        // Yielding the WWW request resumes the coroutine once the request finishes or fails.
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            // The status comes from the STATUS response header; see GetStatusCode.
            StatusCode sCode = GetStatusCode(www.responseHeaders);
            // Unlisted codes, including INVALID, match no case and leave the button hidden.
            switch (sCode)
            {
                case StatusCode.NO_CAMPAIGN:
                    currentCampaignID = string.Empty;
                    ShowButtonIfSceneIsInStartState();
                    break;
                case StatusCode.OK:
                    // The whole response body is used as the campaign ID.
                    currentCampaignID = (www.text == null) ? string.Empty : www.text;
                    ShowButtonIfSceneIsInStartState();
                    StartCoroutine(NotificationCheck());
                    break;
                case StatusCode.SEE_OTHER:
                    // Handle override icon flow
                    string overrideIconUrl = GetSeeOtherUrl(www.responseHeaders);
                    // The button is shown only once the icon loads, so a failed download leaves it
                    // hidden. NotificationCheck runs a frame later, and if the icon has not loaded
                    // by then, the inactive button gets no notification flag.
                    StartCoroutine(LoadOverrideIcon(overrideIconUrl));
                    StartCoroutine(NotificationCheck());
                    break;
                case StatusCode.NOT_FOUND:
                    Debug.Log("Something is wrong. Hiding CrossPromotion");
                    break;
            }
            Debug.Log("Got service response " + sCode);
        }else{
            Debug.LogWarning(string.Format("WWW error: {0}\nFailed to contact cross promotion service: {1}", www.error, pageUrl));
        }
    }

    void ShowButtonIfSceneIsInStartState()
    {
        if (lobby.currentSceneState.Equals(StartSceneStates.Start))
        {
            buttonObject.SetActive(true);
        }
    }

    void PrintResponseHeaders(Dictionary<string, string> responseHeaders)
    {
        if (responseHeaders.Count > 0)
        {
            foreach (KeyValuePair<string, string> kvp in responseHeaders)
            {
                Debug.Log(kvp.Key + "=" + kvp.Value + "\n");
            }
        }
    }

    StatusCode GetStatusCode(Dictionary<string, string> responseHeaders)
    {
        StatusCode sCode = StatusCode.INVALID;
        if (responseHeaders.Count > 0)
        {
            string responseStatus = null;
            responseHeaders.TryGetValue("STATUS", out responseStatus);
            // Splits a status line such as "HTTP/1.1 200 OK" on spaces and keeps the second token,
            // "200".
            if(responseStatus != null && responseStatus.Length > 1)
            {
                responseStatus = responseStatus.Split(' ')[1];
            }
            Debug.Log("Status code: " + responseStatus);
            int intStatus;
            // A missing or non-numeric status leaves sCode INVALID.
            if (int.TryParse(responseStatus, out intStatus))
            {
                sCode = (StatusCode)intStatus;
            }else{
                Debug.LogWarning("Cross promotion service got unhandled status code: " + intStatus);
            }
        }
        return sCode;
    }

    string GetSeeOtherUrl (Dictionary<string, string> responseHeaders)
    {
        string otherUrl = null;
        if (responseHeaders.Count > 0)
        {            
            // Header keys are read in upper case, as with STATUS; null is returned when LOCATION
            // is absent.
            responseHeaders.TryGetValue("LOCATION", out otherUrl);
        }
        return otherUrl;
    }

    /// <summary>
    /// Storing the ID marks this campaign as seen, so IsNewNotification returns false for it from
    /// then on, and the notification is cleared at once. A campaign becomes a query parameter, e.g.
    /// pageUrl + "&amp;campaign=spring", and the analytics event records the same URL.
    /// </summary>
    public void GoToMoreAppsPage ()
    {
        if (!string.IsNullOrEmpty(currentCampaignID))
        {
            PlayerPrefs.SetString(notificationPPKey, currentCampaignID);
        }else{
            Debug.Log("currentCampaignID: " + currentCampaignID);
        }
        ShowNotification(false);

        string urlToOpen;
        if (string.IsNullOrEmpty(currentCampaignID))
        {
            urlToOpen = pageUrl;
        }else{
            urlToOpen = pageUrl + "&campaign=" + currentCampaignID;
        }
        Debug.Log("Using url:" + urlToOpen);
        Dictionary<string, object> dict = new Dictionary<string,object>();
        dict.Add("url", urlToOpen);
        dict.Add("campaign", currentCampaignID);
        AnalyticsBase.AnalyticsEvent("OpenedMoreAppsPage", dict);
        ZenvotiaBrowser.OpenURL(urlToOpen);
    }

    /// <summary>
    /// Appends an app key to a base URL ending in "app="; e.g. base ID "abc", readable ID "game",
    /// Android and a language value of "en" give "...app=abc_game_android_en". The platform part is
    /// left out when DetectPlatform returns Unknown.
    /// </summary>
    private string BuildURL(string baseUrl)
    {
        StringBuilder sb = new StringBuilder(baseUrl);
        sb.Append(AppSettings.BaseAppID);
        sb.Append("_");
        sb.Append(AppSettings.HumanReadableAppID);

        Platform platform = AppSettings.DetectPlatform();
        if (platform != Platform.Unknown)
        {
            sb.Append("_");
            sb.Append(platform.ToString().ToLower());
        }
        sb.Append("_");
        sb.Append(Localization.Instance.CurrentLanguage);
        return sb.ToString();

    }



    void Update ()
    {
        // Counts the click cooldown down by frame time; it stops changing once it reaches zero or
        // below.
        if (_timeUntilNextAllowedClick > 0)
        {
            _timeUntilNextAllowedClick -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Reports only whether some network is reachable, not whether the service answers.
    /// </summary>
    public static bool HasConnection()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// Checks on the next frame whether the menu button should be in notification mode.
    /// </summary>
    public IEnumerator NotificationCheck()
    {
        yield return null;
        //Check the animation graph on the menu button for the conditions.
        ShowNotification(IsNewNotification(currentCampaignID));
    }

    /// <summary>
    /// While the button is inactive the flag is not set at all, so a later activation does not
    /// bring the notification state with it.
    /// </summary>
    private void ShowNotification(bool show)
    {
        if (buttonObject.activeInHierarchy)
        {
            animator.SetBool("NotificationActive", show);
        }
    }

    /// <summary>
    /// True when the ID is set and differs from the last one opened. For example, stored "" and
    /// current "spring" give true, and equal IDs or an empty ID give false.
    /// </summary>
    bool IsNewNotification(string notificationID)
    {
        if (!string.IsNullOrEmpty(notificationID))
        {
            string lastStoredNotification = PlayerPrefs.GetString(notificationPPKey, string.Empty);
            return notificationID != lastStoredNotification;
        }
        //False if no notification ID is set
        return false;
    }

    /// <summary>
    /// Downloads when the URL differs from the stored one or no cached file exists. Otherwise
    /// it loads the cached file, and a null load keeps the default image.
    /// </summary>
    IEnumerator LoadOverrideIcon(string iconUrl)
    {
        string overrideIconUrl = PlayerPrefs.GetString(overrideIconPPKey, string.Empty);
        
        bool alreadyHaveIcon = (!string.IsNullOrEmpty(overrideIconUrl) && overrideIconUrl.Equals(iconUrl));
        
        if (!alreadyHaveIcon || !WonderIO.FileExists(overrideIconFileName))
        {
            Debug.Log("Downloading XP icon from: " + iconUrl);
            WWW www = new WWW(iconUrl);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                Texture2D overrideIcon = www.texture;
                // Textures 8 pixels or smaller on a side are rejected, so nothing is shown, saved
                // or stored for them.
                if (overrideIcon != null && overrideIcon.width > 8 && overrideIcon.height > 8)
                {
                    ShowButtonIfSceneIsInStartState();
                    OverrideButtonImage(overrideIcon);
                    WonderIO.SaveImagePNG(overrideIcon, overrideIconFileName);
                    // The URL is stored only after the PNG is saved, so the next run reuses the
                    // cache only when both exist.
                    PlayerPrefs.SetString(overrideIconPPKey, iconUrl);
                }
            }
            else
            {
                Debug.Log(string.Format("WWW error: {0}\nFailed to download override cross promo icon from: {1}", www.error, iconUrl));
            }
        }
        else
        {
            Debug.Log("Using cached XP icon");
            Texture2D cachedIcon = WonderIO.LoadImage(overrideIconFileName);
            if (cachedIcon != null)
            {
                ShowButtonIfSceneIsInStartState();
                OverrideButtonImage(cachedIcon);
            }
        }
    }

    /// <summary>
    /// Replaces the main button image and sets the sprite pixeld to match the texture.
    /// </summary>
    void OverrideButtonImage(Texture2D overrideTexture)
    {
        Rect spriteBounds = new Rect(Vector3.zero, new Vector2(overrideTexture.width, overrideTexture.height));
        // Setting overrideSprite keeps the original sprite assigned, which supplies pixelsPerUnit;
        // the pivot is the bottom-left corner.
        buttonGraphics.overrideSprite = Sprite.Create(overrideTexture, spriteBounds, Vector2.zero, buttonGraphics.sprite.pixelsPerUnit);
    }

}
