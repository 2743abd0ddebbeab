/*
 * Plays one-shot clips through a single AudioSource that is created on first access to Instance
 * and routed to the Master/SFXSetting/SFX mixer group. Play returns the clip length, or 0 for a
 * null clip, so callers can wait for it to finish.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SimpleAudioManager : MonoBehaviour {

    private static SimpleAudioManager _instance;
    private AudioSource _audioSource;

    public static SimpleAudioManager Instance {
        get {
            if (_instance == null) {
                GameObject go = new GameObject("SimpleAudioManager (Gen)");
                _instance = go.AddComponent<SimpleAudioManager>();
                _instance._audioSource = _instance.gameObject.AddComponent<AudioSource>();
                AudioMixer masterMixer = Resources.Load<AudioMixer>("BC2_MasterMixer");
                _instance._audioSource.outputAudioMixerGroup = masterMixer.FindMatchingGroups("Master/SFXSetting/SFX")[0];
            }
            return _instance;
        }
    }

    public float Play (AudioClip clip, float volume = 1)
    {
        float duration = 0;
        if (clip != null)
        {
            duration = clip.length;
            // Uses _instance rather than this component's own fields.
            _instance._audioSource.PlayOneShot(clip, volume);
        }
        return duration;
    }

    void OnDestroy()
    {
        _instance = null;
    }
}
