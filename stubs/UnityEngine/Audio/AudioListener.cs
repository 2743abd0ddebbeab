// Stand-in for the Unity engine's AudioListener (UnityEngine): the audio clock that sources play on.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        // Audio plays in real time (not scaled by Time.timeScale).
        internal static float Clock() { return Time.unscaledTime; }
    }
}
