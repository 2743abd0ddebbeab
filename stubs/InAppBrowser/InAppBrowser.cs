// Stand-in for the in-app browser plug-in's InAppBrowser: nothing is shown; the pages it is asked to
// open, the JavaScript it is asked to run and the cache clears are recorded (stand-in-only lists).
using System.Collections.Generic;
using UnityEngine;

public class InAppBrowser
{
    public class DisplayOptions
    {
        public bool displayURLAsPageTitle = true;
        public string pageTitle;
        public string backButtonText;
    }

    // ---- stand-in only, not the plug-in's API: what was asked of the browser since the last EngineLoop.Reset ----
    public static readonly List<string> OpenedURLs = new List<string>();
    public static readonly List<DisplayOptions> OpenedOptions = new List<DisplayOptions>();
    public static readonly List<string> ExecutedJS = new List<string>();
    public static int CacheClears { get; private set; }

    public static void OpenURL(string URL, DisplayOptions displayOptions)
    {
        Register();
        OpenedURLs.Add(URL);
        OpenedOptions.Add(displayOptions);
        Debug.Log("InAppBrowser: open " + URL);
    }

    public static void ExecuteJS(string JSCommand)
    {
        Register();
        ExecutedJS.Add(JSCommand);
    }

    public static void ClearCache()
    {
        Register();
        CacheClears++;
    }

    static bool registered;

    static void Register()
    {
        if (registered) return;
        registered = true;
        EngineLoop.RegisterSystem("InAppBrowser", reset: () =>
        {
            OpenedURLs.Clear();
            OpenedOptions.Clear();
            ExecutedJS.Clear();
            CacheClears = 0;
            registered = false;
        });
    }
}
