// Stand-in for the Unity engine's AudioListener (UnityEngine): the global volume and pause, and the audio clock that sources play on.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        static float volumeValue = 1f;
        static bool paused;
        static float pausedAt, pausedTotal;

        static AudioListener() { EngineLoop.RegisterSystem("audio", reset: ResetAll); }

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
