/*
 * Opens pageToOpen in the in-app browser from a button handler, showing a fixed page title instead
 * of the URL, and a second handler clears the browser's cache.
 */
using UnityEngine;

public class BrowserOpener : MonoBehaviour
{
    public string pageToOpen = "http://www.google.com";

    public void OnButtonClicked()
    {
        /* First we set the options to be used */

        InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions();

        options.displayURLAsPageTitle = false;
        options.pageTitle = "InAppBrowser example";

        InAppBrowser.OpenURL(pageToOpen, options);
    }

    public void OnClearCacheClicked()
    {
        InAppBrowser.ClearCache();
    }
}
