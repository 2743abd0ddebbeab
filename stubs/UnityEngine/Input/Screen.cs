// Stand-in for the Unity engine's Screen, SleepTimeout, Handheld and TouchScreenKeyboard (UnityEngine): a
// 1280x720 screen at 160 dpi (dpi settable), the sleep setting kept, vibrations counted.
namespace UnityEngine
{
    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        static Screen() { EngineLoop.RegisterSystem("Screen", reset: ResetAll); }

        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; } = true;
        /// <summary>Settable in the stand-in.</summary>
        public static float dpi { get; set; } = 160f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        static void ResetAll()
        {
            width = 1280; height = 720; fullScreen = true; dpi = 160f;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public static class Handheld
    {
        static Handheld() { EngineLoop.RegisterSystem("Handheld", reset: () => VibrateCount = 0); }

        /// <summary>Stand-in only: how many times Vibrate was called.</summary>
        public static int VibrateCount { get; private set; }
        public static void Vibrate() { VibrateCount++; }
    }

    public class TouchScreenKeyboard
    {
        static bool? supportedOverride;
        static TouchScreenKeyboard() { EngineLoop.RegisterSystem("TouchScreenKeyboard", reset: () => supportedOverride = null); }

        /// <summary>Settable in the stand-in; by default true on the mobile platforms (Application.platform).</summary>
        public static bool isSupported { get { return supportedOverride ?? Application.isMobilePlatform; } set { supportedOverride = value; } }
    }
}
