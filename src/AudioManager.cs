/*
 * Plays music and sound effects through one instance that can outlive its scene. Awake keeps the
 * first instance, adds an AudioSourcePool to the same object and sizes it from the two pool-size
 * fields, and Start writes the stored volume levels into the mixer. Non-looping 2D effects go
 * through the shared sfx source, while looped, pitched and positioned effects borrow a free pooled
 * source. Looped sources are remembered by a caller-chosen index so StopLoopingSFX can end them
 * later. Music fades in and out by moving between mixer snapshots.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {

    public AudioMixer masterMixer;
    public AudioSource music;
    public AudioSource sfx;
    public AudioMixerSnapshot musicSnapshot;
    public AudioMixerSnapshot noMusicSnapshot;
    public int audioPoolSize2D = 5;
    public int audioPoolSize3D = 5;

    private AudioSourcePool _audioSourcePool;
    /// <summary>
    /// Maps a caller-chosen loop index to the looping source playing it; it is created in Awake, so
    /// the play and stop methods must only be called after Awake has run.
    /// </summary>
    private Dictionary<int, AudioSource> loopedSources;

    /// <summary>
    /// Set only by the first Awake and returned as is by Instance, so Instance is null until an
    /// AudioManager has awakened.
    /// </summary>
    private static AudioManager _instance;

    public static AudioManager Instance
    {
        get
        {
            // Don't check for a Awake here. This way the AudioManager can be access a cross all scenes even when it's not in the current one.
            return _instance;
        }
    }

    void Awake()
    {
        // A second AudioManager, e.g. one placed in a scene loaded later, destroys its whole
        // GameObject, so only the first instance's pool and fields are ever used.
        if(_instance == null)
        {
            // Keep a static reference to self after the first initialization of this AudioManager instance.
            _instance = this;
            // If the AudioManager should live on after the menu scene is exited mark it as unable to destroyed
            if (AppSettings.UsesAudioManager)
            {
                // Keeps the object alive across scene loads, so Instance stays valid after leaving
                // the scene it was placed in.
                DontDestroyOnLoad(this);
            }
            else
            {
                Debug.LogWarning("AudioManager will only live in the Menu scene and then be destroyed. This can be changed in APP_SETTINGS.");
            }
            // The pool lives on this GameObject and so shares its lifetime; InitPools must run
            // before any method here borrows a pooled source.
            _audioSourcePool = gameObject.AddComponent<AudioSourcePool>();
            _audioSourcePool.InitPools(audioPoolSize2D, audioPoolSize3D);
            loopedSources = new Dictionary<int, AudioSource>();
        }
        else
        {
            // Destroy self if more than one instance of this script is found that has awakened. This keeps the singleton clean.
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Save the levels loaded from PlayerPrefs in the audio mixer
        masterMixer.SetFloat("sfxLevel", VolumeConverter.LinearToDecibel(SettingsWindow.GetStoredSfxLevel()));
        // Stored levels are linear and the mixer takes decibels: 0.5 becomes about -6 dB, and 0
        // becomes -144 dB.
        masterMixer.SetFloat("musicLevel", VolumeConverter.LinearToDecibel(SettingsWindow.GetStoredMusicLevel()));
    }

    /// <summary>
    /// Starts the source and blends the mixer toward the given snapshot over timeToReach seconds.
    /// </summary>
    void Play(AudioSource source, AudioMixerSnapshot snapShot, float timeToReach = 0.5f)
    {
        source.Play();
        snapShot.TransitionTo(timeToReach);
    }

    /// <summary>
    /// If loopIndex is already taken, the new source still loops but is not recorded, so
    /// StopLoopingSFX for that index stops only the first source.
    /// </summary>
    void PlayLoopSource(AudioSource source, int loopIndex)
    {
        source.loop = true;
        source.Play();
        if (!loopedSources.ContainsKey(loopIndex))
        {
            loopedSources.Add(loopIndex, source);
        }
    }

    /// <summary>
    /// Borrows a free 3D source that the pool moves along with sourceTransform each frame; when
    /// every 3D source is busy, the sound is dropped without a message.
    /// </summary>
    public void PlaySFX3D(AudioClip clip, Transform sourceTransform, bool isLooping = false, int loopIndex = 0)
    {
        if ( clip != null )
        {
            AudioSource audioSource = _audioSourcePool.GetPooled3DAudioSource(sourceTransform);
            if (audioSource != null)
            {
                audioSource.clip = clip;
                if (isLooping)
                {
                    PlayLoopSource(audioSource, loopIndex);
                }
                else
                {
                    audioSource.Play();
                }
            }
        }
    }

    public void PlaySFX(string resourcePath, bool isLooping = false, int loopIndex = 0)
    {
        // Loads the clip by Resources path on every call; a null result is logged as an error,
        // while the AudioClip overload ignores a null clip without logging.
        AudioClip loadedClip = Resources.Load<AudioClip>(resourcePath);
        if ( loadedClip != null )
        {
            if (isLooping)
            {
                // Will play at max 2D volume and pitch
                AudioSource audioSource = _audioSourcePool.GetPooled2DAudioSource(1);
                // Null when every 2D pool source is playing; the loop is then not started.
                if (audioSource != null)
                {
                    audioSource.clip = loadedClip;
                    PlayLoopSource(audioSource, loopIndex);
                }
            } else {
                // Non-looping effects share the single sfx source, so several can overlap and none
                // can be stopped on its own.
                sfx.PlayOneShot(loadedClip);
            }

        } else {
            Debug.LogError("Failed to play audio at resourcePath: " + resourcePath);
        }
    }

    public void PlaySFX(AudioClip clip, bool isLooping = false, int loopIndex = 0)
    {
        if ( clip != null )
        {
            if (isLooping)
            {
                // Will play at max 2D volume and pitch
                AudioSource audioSource = _audioSourcePool.GetPooled2DAudioSource(1);
                if (audioSource != null)
                {
                    audioSource.clip = clip;
                    PlayLoopSource(audioSource, loopIndex);
                }
            } else {
                sfx.PlayOneShot(clip);
            }

        }
    }

    /// <summary>
    /// Pitch is set on a borrowed pool source, not on the shared sfx source, so other one-shots
    /// keep their pitch; the next borrow of that source sets its pitch again.
    /// </summary>
    public void PlaySFXWithPitch(AudioClip clip, float pitch, bool isLooping = false, int loopIndex = 0)
    {
        if (clip != null)
        {
            AudioSource audioSource = _audioSourcePool.GetPooled2DAudioSource(pitch);
            if (audioSource != null)
            {
                audioSource.clip = clip;
                if (isLooping)
                {
                    PlayLoopSource(audioSource, loopIndex);
                }
                else
                {
                    audioSource.Play();
                }
            }
        }
    }

    /// <summary>
    /// Clearing loop lets the source count as free in the pool once stopped. An unknown index does
    /// nothing, and an entry whose source was destroyed stays in the map.
    /// </summary>
    public void StopLoopingSFX(int loopIndex)
    {
        if (loopedSources.ContainsKey(loopIndex) && loopedSources[loopIndex] != null)
        {
            loopedSources[loopIndex].Stop();
            loopedSources[loopIndex].loop = false;
            loopedSources.Remove(loopIndex);
        }
    }

    /// <summary>
    /// Only moves the mixer to the no-music snapshot; the music source keeps playing.
    /// </summary>
    public void FadeOutMusic(float timeToReach = 5f)
    {
        noMusicSnapshot.TransitionTo(timeToReach);
    }

    public void PlayMusic(float timeToReach = 0.5f)
    {
        // Skips Play when the music is already running so a repeated call does not restart the
        // track after a fade-out.
        if (!music.isPlaying)
        {
            music.Play();
        }
        musicSnapshot.TransitionTo(timeToReach);
    }
}
