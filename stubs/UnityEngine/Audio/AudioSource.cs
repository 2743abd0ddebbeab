// Stand-in for the Unity engine's AudioSource (UnityEngine): values kept, plays timed on the audio clock, one-shots recorded, nothing heard.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip clipValue;
        [SerializeField] float volumeValue = 1f;
        [SerializeField] float pitchValue = 1f;
        [SerializeField] bool loopValue;
        [SerializeField] AudioMixerGroup outputGroup;

        bool playing;
        float startClock;
        readonly List<float> oneShotEnds = new List<float>();

        // Stand-in only: the clip of each Play, in order.
        public readonly List<AudioClip> PlayedClips = new List<AudioClip>();
        // Stand-in only: each PlayOneShot's clip, and its volume scale at the same index of OneShotVolumes.
        public readonly List<AudioClip> OneShots = new List<AudioClip>();
        public readonly List<float> OneShotVolumes = new List<float>();

        public AudioClip clip { get { return clipValue; } set { clipValue = value; } }
        public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
        public float pitch
        {
            get { return pitchValue; }
            set { float t = Position(); pitchValue = value; if (playing) Rebase(t); }
        }
        public bool loop { get { return loopValue; } set { loopValue = value; } }
        public AudioMixerGroup outputAudioMixerGroup { get { return outputGroup; } set { outputGroup = value; } }

        float Clock { get { return AudioListener.Clock(); } }
        float Rate { get { return Mathf.Abs(pitchValue); } }

        // Seconds played since the start.
        float Elapsed { get { return (Clock - startClock) * Rate; } }

        float Position()
        {
            if (!playing || clipValue == null) return 0f;
            float e = Elapsed;
            if (e <= 0f) return 0f;
            float len = clipValue.length;
            if (loopValue) return len > 0f ? e % len : 0f;
            return Mathf.Min(e, len);
        }

        void Rebase(float position) { startClock = Rate > 0f ? Clock - position / Rate : Clock; }

        public bool isPlaying
        {
            get
            {
                if (playing && clipValue != null && (loopValue || Rate == 0f || Elapsed < clipValue.length)) return true;
                float now = Clock;
                foreach (float end in oneShotEnds) if (end > now) return true;
                return false;
            }
        }

        bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        public void Play()
        {
            if (!CanPlay()) return;
            PlayedClips.Add(clipValue);
            playing = true;
            startClock = Clock;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            if (!CanPlay()) return;
            OneShots.Add(clip);
            OneShotVolumes.Add(volumeScale);
            oneShotEnds.RemoveAll(e => e <= Clock);
            oneShotEnds.Add(Rate > 0f ? Clock + clip.length / Rate : float.MaxValue);
        }

        public void Stop()
        {
            playing = false;
            oneShotEnds.Clear();
        }

        /// <summary>
        /// Enabling or activating the source plays any set clip here, and there is no playOnAwake
        /// setting to turn that off; Unity does this only while playOnAwake is true, which is its
        /// default.
        /// </summary>
        protected override void EnabledChanged()
        {
            if (!enabledValue) Stop();
            else if (isActiveAndEnabled) PlayOnEnable();
        }

        internal override void LiveChanged(bool live)
        {
            if (!live) Stop();
            else if (enabledValue) PlayOnEnable();
        }

        void PlayOnEnable() { if (clipValue != null) Play(); }   // play on awake, as by default
    }
}
