// Stand-in for the Unity engine's AudioClip (UnityEngine): a named sound asset with a length (1 s unless set); nothing is heard.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] float lengthValue = 1f;

        public float length { get { return lengthValue; } }

        // Stand-in only: a clip of that name and length in seconds (the host or a test makes the sounds).
        public static AudioClip Make(string name, float seconds = 1f) { return new AudioClip { name = name, lengthValue = seconds }; }
    }
}
