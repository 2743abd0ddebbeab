// Stand-in for the Unity engine's AudioListener (UnityEngine): the global volume and pause, and the audio clock that sources play on.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        static float volumeValue = 1f;
        static bool paused;
        static float pausedAt, pausedTotal;

        static AudioListener() { EngineLoop.RegisterSystem("audio", reset: ResetAll); }

        public static float volume { get { return volumeValue; } set { volumeValue = value; } }

        // While paused, the sources keep their position.
        public static bool pause
        {
            get { return paused; }
            set
            {
                if (paused == value) return;
                paused = value;
                if (paused) pausedAt = Time.unscaledTime;
                else pausedTotal += Time.unscaledTime - pausedAt;
            }
        }

        // Audio plays in real time (not scaled by Time.timeScale); this clock stops while the listener is paused.
        internal static float Clock()
        {
            return (paused ? pausedAt : Time.unscaledTime) - pausedTotal;
        }

        static void ResetAll()
        {
            volumeValue = 1f;
            paused = false;
            pausedAt = pausedTotal = 0f;
        }
    }
}
