/*
 * Opens a URL in the in-app browser with a fixed page title and a back-button label from the
 * current localization, for callers such as CrossPromo.
 */
using UnityEngine;

public class ZenvotiaBrowser : MonoBehaviour {

    public static void OpenURL(string url)
    {
        /* First we set the options to be used */
        InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions();

        options.displayURLAsPageTitle = false;
        options.pageTitle = "Zenvotia";
        options.backButtonText = Localization.Instance.Localize(LocalizationKeys.BackLabel);

        InAppBrowser.OpenURL(url, options);
    }
}
