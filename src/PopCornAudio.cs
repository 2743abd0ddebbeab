/*
 * Static entry points for the popcorn sound effects, played through AudioManager using the last
 * PopCornAudio to run Awake. Each call does nothing while no instance is registered, and OnDestroy
 * clears that reference.
 */
using UnityEngine;
using System;

public class PopCornAudio : MonoBehaviour 
{
    static PopCornAudio instance;

    public AudioClip popcornPouring;
    public AudioClip[] pops;
    private RandomPool popsRandomPool;

    public AudioClip[] monkeyHappy;
    public AudioClip[] monkeyOut;

    private int reportedSeedImpacts = 0;
    private int reportedPopcornImpacts = 0;
  
    void Awake()
    {
        instance = this;
        // The pool is sized from pops when the component wakes, so the array must be filled in
        // before then.
        popsRandomPool = new RandomPool(pops.Length);
    }

    public static void PlayPopcornPourSfx()
    {
        if(instance != null)
        {
            AudioManager.Instance.PlaySFX(instance.popcornPouring);
        }
    }

    public static void PlayPopSfx()
    {
        if(instance != null)
        {
            // Clips are drawn from popsRandomPool, which is refilled once it reports empty. Each
            // clip plays at a random pitch between 0.95 and 1.2.
            if (instance.popsRandomPool.IsEmpty() )
            {
                instance.popsRandomPool.Refill();
            }

            float randomPitch = UnityEngine.Random.Range(0.95f, 1.2f);
            AudioManager.Instance.PlaySFXWithPitch(instance.pops[instance.popsRandomPool.GetRandomNumber()], randomPitch);
        }
    }

    public static void PlayMonkeyHappySfx()
    {
        if (instance != null)
        {
            // The integer Range excludes its upper bound, so the index stays inside the array.
            int randomIndex = UnityEngine.Random.Range(0, instance.monkeyHappy.Length);
            AudioManager.Instance.PlaySFX(instance.monkeyHappy[randomIndex]);
        }
    }

    public static void PlayMonkeyOutSfx()
    {
        if (instance != null)
        {
            int randomIndex = UnityEngine.Random.Range(0, instance.monkeyOut.Length);
            AudioManager.Instance.PlaySFX(instance.monkeyOut[randomIndex]);
        }
    }

    void OnDestroy()
    {
        instance = null;
    }
}
