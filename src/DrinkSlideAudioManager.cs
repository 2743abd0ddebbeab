/*
 * Holds the drink-slide sound clips and gives each game event its own method that forwards a clip
 * to AudioManager.Instance, either unchanged or through PlaySFXWithPitch with a random pitch.
 * Methods backed by an array pick one element at random on each call. Other scripts reach it
 * through the static instance set in Awake and cleared in OnDestroy, so the calls work only while
 * this object exists.
 */
using UnityEngine;

public class DrinkSlideAudioManager : MonoBehaviour
{
    public static DrinkSlideAudioManager instance;

    public AudioClip[] drinkSpill;
    public AudioClip glassEnter;
    public AudioClip glassGoal;
    public AudioClip glassStraightLine;
    public AudioClip[] glassGoalVoice;
    public AudioClip slingshotStretch;
    public AudioClip[] walrussSlurp;
    public AudioClip[] walrussSlurpTwice;
    public AudioClip crabsHey;
    public AudioClip iceExplosion;
    public AudioClip iceCracking;
    public AudioClip iceCubeVoice;
    public AudioClip iceCubeExplosion;
    public AudioClip powerUpThump;
    public AudioClip music;
    public AudioClip[] glassBreak;
    public AudioClip[] glassClink;
    public AudioClip slingShotTable;
    public AudioClip slingShotSwoosh;

    void Awake()
    {
        // Only the first manager to wake claims the static slot; a later one leaves it as it is.
        if (!instance)
        {
            instance = this;
        }
    }

    void OnDestroy()
    {
        instance = null;
    }

    void Start()
    {        
    }

    /// <summary>
    /// fullLife selects clip 0, and any other call draws from the remaining clips because the int
    /// overload of Random.Range excludes its maximum: with four clips the pick is index 1, 2 or 3.
    /// </summary>
    public void PlayDrinkSpill(bool fullLife)
    {
        if (fullLife)
        {
            AudioManager.Instance.PlaySFXWithPitch(drinkSpill[0], Random.Range(0.9f, 1.1f));
        }
        else
        {
            AudioManager.Instance.PlaySFXWithPitch(drinkSpill[Random.Range(1, drinkSpill.Length)], Random.Range(0.9f, 1.1f));
        }
    }

    public void PlayGlassEnter()
    {
        AudioManager.Instance.PlaySFXWithPitch(glassEnter, Random.Range(0.9f, 1.1f));
    }

    public void PlayGlassGoal()
    {
        AudioManager.Instance.PlaySFX(glassGoal);
    }

    public void PlayIceCubeVoice()
    {
        AudioManager.Instance.PlaySFX(iceCubeVoice);
    }

    public void PlayIceCracking()
    {
        AudioManager.Instance.PlaySFX(iceCracking);
    }

    public void PlayPowerUpThump()
    {
        AudioManager.Instance.PlaySFX(powerUpThump);
    }

    public void PlayGlassStraightLine()
    {
        // The straight-line clip is optional, and an unassigned field makes this call do nothing.
        if (glassStraightLine != null)
        {
            AudioManager.Instance.PlaySFX(glassStraightLine);
        }
    }

    public void PlaySlingshotStretch()
    {
        AudioManager.Instance.PlaySFXWithPitch(slingshotStretch, Random.Range(0.9f, 1.1f));
    }

    public void PlayWalrussSlurp()
    {        
        // Random.Range(0, Length) can return any index from 0 to Length - 1.
        AudioManager.Instance.PlaySFX(walrussSlurp[Random.Range(0, walrussSlurp.Length)]);
    }

    public void PlayWalrussSlurpTwice()
    {
        AudioManager.Instance.PlaySFX(walrussSlurpTwice[Random.Range(0, walrussSlurpTwice.Length)]);
    }

    public void PlayGlassBreak()
    {
        AudioManager.Instance.PlaySFX(glassBreak[Random.Range(0, glassBreak.Length)]);
    }

    public void PlayGoalVoice()
    {
    }

    public void PlayIceCubeExplosion()
    {
        AudioManager.Instance.PlaySFX(iceCubeExplosion);
    }

    public void PlayGlassClink()
    {
        AudioManager.Instance.PlaySFX(glassClink[Random.Range(0, glassClink.Length)]);
    }

    public void PlaySlingShotFire()
    {
        // Both clips start in the same call, so they are heard layered.
        AudioManager.Instance.PlaySFX(slingShotTable);
        AudioManager.Instance.PlaySFX(slingShotSwoosh);
    }

    public void PlayCrabsHey()
    {
        // Pitch varies by only five percent here, against ten percent for the other pitched clips.
        AudioManager.Instance.PlaySFXWithPitch(crabsHey, Random.Range(0.95f, 1.05f));
    }

    public void PlayIceExplosion()
    {
        AudioManager.Instance.PlaySFX(iceExplosion);
    }
}
