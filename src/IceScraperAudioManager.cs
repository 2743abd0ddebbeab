using UnityEngine;

/// <summary>
/// Static access to the ice scraper clips; every call does nothing when no instance exists.
/// </summary>
public class IceScraperAudioManager : MonoBehaviour
{
    //Contains all relevant audio clips to Ice Scraper and handles playing it
    public AudioClip iceCutSound;
    public AudioClip missSound;
    public AudioClip[] destroyBlockSounds;
    public AudioClip perfectSound;
    public AudioClip biggerBlockSound;
    public AudioClip highScoreSound;

    public AudioClip backgroundLoop;

    // Only allow one instance of the audio manager (this is fine, as the audio manager is no larger than a simple sound for one game)
    private static IceScraperAudioManager instance;

    private void Awake()
    {
        // The last instance to wake takes over; OnDestroy clears it, so static calls after the
        // scene unloads are silently skipped.
        instance = this;
    }

    public static void PlayIceCutSound(float pitch)
    {
        if(instance != null)
        {
            AudioManager.Instance.PlaySFXWithPitch(instance.iceCutSound, pitch);
        }
    }

    public static void PlayMissSound()
    {
        if (instance != null)
        {
            AudioManager.Instance.PlaySFX (instance.missSound);
        }
    }

    /// <summary>
    /// Pitch is the raw value the caller passes, not limited to a range here.
    /// </summary>
    public static void PlayDestroyBlockSound(float pitch)
    {
        if (instance != null)
        {
            int r = Random.Range(0, instance.destroyBlockSounds.Length);
            // Throws if destroyBlockSounds is empty, because Range(0, 0) returns 0.
            AudioManager.Instance.PlaySFXWithPitch(instance.destroyBlockSounds[r], pitch);
        }
    }

    public static void PlayPerfectSound(float pitch)
    {
        if (instance != null)
        {
            AudioManager.Instance.PlaySFXWithPitch(instance.perfectSound, pitch);
        }
    }

    public static void PlayBiggerBlockSound()
    {
        if (instance != null)
        {
            AudioManager.Instance.PlaySFX(instance.biggerBlockSound);
        }
    }

    public static void PlayHighScoreSound()
    {
        if (instance != null)
        {
            AudioManager.Instance.PlaySFX(instance.highScoreSound);
        }
    }

    public static void PlayBackgroundLoop()
    {
        if (instance != null)
        {
            // The loop is kept under the default loop index 0, which StopBackgroundLoop stops.
            AudioManager.Instance.PlaySFX(instance.backgroundLoop, true);
        }
    }

    public static void StopBackgroundLoop()
    {
        if(instance != null)
        {
            AudioManager.Instance.StopLoopingSFX(0);
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
