/*
 * Keeps fixed-size pools of 2D and 3D AudioSources under one child object and hands out whichever
 * member is not playing. InitPools must run once before any other call, because the arrays and the
 * Update loop depend on it. A borrowed source counts as free again as soon as it stops playing, so
 * the only release step is Stop. Each 3D slot has a follow transform, and Update copies that
 * transform's position onto the playing source every frame.
 */
using UnityEngine;

public class AudioSourcePool : MonoBehaviour {

    /// n AudioSources for 2D audio
    private int _poolSize2D;
    /// n AudioSources for 3D audio
    private int _poolSize3D;
    private GameObject _audioSourcePool;
    private Transform _audioSourcePoolTransform;

    private AudioSource[] _audioSources2D;
    private AudioSource[] _audioSources3D;
    /// <summary>
    /// Parallel to _audioSources3D: index i holds the transform that the 3D source at i follows,
    /// replaced each time that slot is borrowed.
    /// </summary>
    private Transform[] _followTransforms;

    /// <summary>
    /// Guards against a second InitPools call, which would otherwise create a second set of sources
    /// and lose the references to the first.
    /// </summary>
    private bool isPoolsInitialized = false;

    public void InitPools (int audioPoolSize2D = 5, int audioPoolSize3D = 5)
    {
        if (!isPoolsInitialized)
        {
            _poolSize2D = audioPoolSize2D;
            _poolSize3D = audioPoolSize3D;
            _audioSourcePool = new GameObject("Pooled3DAudioSources");
            // Sources are parented under the pool owner's transform, so they share its lifetime
            // and DontDestroyOnLoad status.
            _audioSourcePool.transform.parent = transform;
            _audioSourcePoolTransform = _audioSourcePool.transform;
            _audioSources2D = new AudioSource[_poolSize2D];
            _audioSources3D = new AudioSource[_poolSize3D];
            _followTransforms = new Transform[_poolSize3D];
            AudioSource instance;
            // Generate the 3D audio source pool
            for (int i = 0; i < _poolSize3D; i++)
            {
                // Each source is cloned from a prefab in Resources, so its spatial and mixer
                // settings come from that prefab.
                instance = Instantiate(Resources.Load<AudioSource>("Pooled3DAudioSource"));
                instance.transform.parent = _audioSourcePoolTransform;
                _audioSources3D[i] = instance;
            }
            // Generate the 2D audio source pool
            for (int i = 0; i < _poolSize2D; i++)
            {                
                instance = Instantiate(Resources.Load<AudioSource>("Pooled2DAudioSource"));
                instance.transform.parent = _audioSourcePoolTransform;
                _audioSources2D[i] = instance;
            }
            isPoolsInitialized = true;
        } else {
            Debug.LogWarning("AudioSourcePool has already been initialized!");
        }
    }

    /// <summary>
    /// A linear scan returns the first non-playing source, or null when all are busy; e.g. with 5
    /// sources where 0 and 1 are playing, index 2 is returned with its pitch overwritten.
    /// </summary>
    public AudioSource GetPooled2DAudioSource (float pitch = 1)
    {
        AudioSource audioSource = null;
        for (int i = 0; i < _poolSize2D; i++)
        {
            if (!_audioSources2D[i].isPlaying)
            {
                audioSource = _audioSources2D[i];
                audioSource.pitch = pitch;
                break;
            }
        }
        return audioSource;
    }

    /// <summary>
    /// Moves the source to the target right away so the first frame plays at the right spot; a null
    /// followTransform leaves the source at its last position, and Update will not move it.
    /// </summary>
    public AudioSource GetPooled3DAudioSource (Transform followTransform)
    {
        AudioSource audioSource = null;
        for (int i = 0; i < _poolSize3D; i++)
        {
            if (!_audioSources3D[i].isPlaying)
            {
                _followTransforms[i] = followTransform;
                if (followTransform != null) {
                    _audioSources3D[i].transform.position = followTransform.position;
                }
                audioSource = _audioSources3D[i];
                break;
            }
        }
        return audioSource;
    }

    void Update()
    {
        if (isPoolsInitialized)
        {
            for (int i = 0; i < _audioSources3D.Length; i++)
            {
                // Follows only while playing; a destroyed follow transform compares equal to null
                // through Unity's overloaded operator, so the source stays where it was last
                // placed.
                if (_audioSources3D[i].isPlaying && _audioSources3D[i].transform != null && _followTransforms != null && _followTransforms[i] != null)
                {
                    _audioSources3D[i].transform.position = _followTransforms[i].position;
                }
            }
        }
    }

    /// <summary>
    /// Stops every pooled source, looping ones included, but leaves AudioManager's map of loop
    /// indices untouched.
    /// </summary>
    public void StopAllSounds()
    {
        foreach (AudioSource currAudioSource in _audioSources3D)
        {
            currAudioSource.Stop();
        }
        foreach (AudioSource currAudioSource in _audioSources2D)
        {
            currAudioSource.Stop();
        }
    }

    /// <summary>
    /// Only a playing source is stopped and moved to the origin; one that has already finished
    /// keeps its position. Once stopped, it is free for the next Get call.
    /// </summary>
    public void ReturnToPool(AudioSource audioSource)
    {
        if (audioSource != null && audioSource.isPlaying)
        {
            audioSource.Stop();
            audioSource.transform.position=Vector3.zero;
        }
    }
}
