/*
 * Plays game sounds through static calls that forward to one scene instance, the last one whose
 * Awake ran. Each Play method picks a random clip from its array and plays it on a fixed source.
 * source1 carries the eating sounds, source2 the cheers and source3 the plate-arrival sounds, so a
 * new sound cuts off the previous one on the same source. Before any instance has woken, every
 * call does nothing.
 */
using UnityEngine;

public class HotDogSounds : MonoBehaviour {

    /// <summary>
    /// source1 is shared by burp, gulp, chew and choke, so only one of these plays at a time.
    /// </summary>
    public AudioSource source1, source2, source3;
    public AudioClip[] burpSounds;
    public AudioClip[] swallowSounds;
    public AudioClip[] chewSounds;
    public AudioClip[] chokeSounds;
    public AudioClip[] cheerSounds;

    /// <summary>
    /// One array per plate prefab; HotDogSpawner.Spawn picks the matching method.
    /// </summary>
    public AudioClip[] hotDogSounds, hotDogBigSounds, hotDogBigLightSounds, hotDogSmallLightSounds, hotDogSmallRedSounds, hotDogYellowSounds;

    /// <summary>
    /// Set by Awake; a second instance replaces the first.
    /// </summary>
    static HotDogSounds instance;

    private void Awake()
    {
        instance = this;
    }
    public static void PlayBurp()
    {
        if (instance != null)
        {
            // The upper bound of the integer Random.Range is exclusive, so any index can be
            // chosen. An empty array gives index 0 and throws IndexOutOfRangeException.
            instance.source1.clip = instance.burpSounds[Random.Range(0, instance.burpSounds.Length)];
            instance.source1.Play();
        }
    }
    public static void PlayGulp()
    {
        if (instance != null)
        {
            instance.source1.clip = instance.swallowSounds[Random.Range(0, instance.swallowSounds.Length)];
            instance.source1.Play();
        }
    }
    public static void PlayChew()
    {
        if (instance != null)
        {
            instance.source1.clip = instance.chewSounds[Random.Range(0, instance.chewSounds.Length)];
            instance.source1.Play();
        }
    }
    public static void PlayChoke()
    {
        if (instance != null)
        {
            instance.source1.clip = instance.chokeSounds[Random.Range(0, instance.chokeSounds.Length)];
            instance.source1.Play();
        }
    }
    public static void PlayCheer()
    {
        if (instance != null)
        {
            // Cheers get their own source so they can overlap the eating sounds.
            instance.source2.clip = instance.cheerSounds[Random.Range(0, instance.cheerSounds.Length)];
            instance.source2.Play();
        }
    }
    public static void PlayHotDogSound()
    {
        if (instance != null)
        {
            // Plate sounds share source3, so a new plate's sound stops the previous one.
            instance.source3.clip = instance.hotDogSounds[Random.Range(0, instance.hotDogSounds.Length)];
            instance.source3.Play();
        }
    }
    public static void PlayHotDogBigSound()
    {
        if (instance != null)
        {
            instance.source3.clip = instance.hotDogBigSounds[Random.Range(0, instance.hotDogBigSounds.Length)];
            instance.source3.Play();
        }
    }
    public static void PlayHotDogBigLightSound()
    {
        if (instance != null)
        {
            instance.source3.clip = instance.hotDogBigLightSounds[Random.Range(0, instance.hotDogBigLightSounds.Length)];
            instance.source3.Play();
        }
    }
    public static void PlayHotDogSmallLightSound()
    {
        if (instance != null)
        {
            instance.source3.clip = instance.hotDogSmallLightSounds[Random.Range(0, instance.hotDogSmallLightSounds.Length)];
            instance.source3.Play();
        }
    }
    public static void PlayHotDogSmallRedSound()
    {
        if (instance != null)
        {
            instance.source3.clip = instance.hotDogSmallRedSounds[Random.Range(0, instance.hotDogSmallRedSounds.Length)];
            instance.source3.Play();
        }
    }
    public static void PlayHotDogYellowSound()
    {
        if (instance != null)
        {
            instance.source3.clip = instance.hotDogYellowSounds[Random.Range(0, instance.hotDogYellowSounds.Length)];
            instance.source3.Play();
        }
    }
}
