// Stand-in for the Unity engine's Application: the data path (a folder a test can set), the app's
// identity, opened URLs recorded, Quit recorded and the prefs flushed as the engine does; the device's
// focus and pause messages sent when a test says so.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, TizenPlayer = 23 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

    public static class Application
    {
        static string dataPath;

        /// <summary>Settable in the stand-in, so a test keeps its save data in a folder of its own. A new folder is a
        /// new device: the prefs and the game's lazily made singletons start anew from it.</summary>
        public static string persistentDataPath
        {
            get { return dataPath ?? (dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PartyGameStandIn")); }
            set { dataPath = value; PlayerPrefs.Reload(); EngineLoop.RestartGameSingletons(); }
        }
        public static string identifier { get; set; } = "com.example.partygame";
        public static string version { get; set; } = "1.0";
        public static string productName { get; set; } = "PartyGame";
        public static string companyName { get; set; } = "Example";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Stand-in only: the URLs the app asked to open, and whether it quit.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool HasQuit { get; private set; }

        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("Application.OpenURL: " + url); }

        public static void Quit()
        {
            HasQuit = true;
            foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>()) EngineLoop.CallMessage(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>Stand-in only: the app loses or regains focus, or is paused or resumed, as the device does it:
        /// OnApplicationFocus / OnApplicationPause on every script.</summary>
        public static void SendFocus(bool hasFocus) { Send("OnApplicationFocus", hasFocus); }
        public static void SendPause(bool paused) { Send("OnApplicationPause", paused); }

        static void Send(string message, bool value)
        {
            foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>()) EngineLoop.CallMessage(mb, message, value);
        }

        internal static void Reset()
        {
            OpenedUrls.Clear();
            HasQuit = false;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }
}
