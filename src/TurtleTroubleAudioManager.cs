/*
 * Holds the minigame's sound clips and exposes static calls that play them through the shared
 * AudioManager. Awake stores the latest instance in a static field, and each call does nothing
 * while that field is null. StartFlySound plays looping with the value 1 and StopFlySound passes 1
 * to StopLoopingSFX, so the two calls must keep matching values.
 */
using UnityEngine;

public class TurtleTroubleAudioManager : MonoBehaviour
{
	
	public AudioClip flySound;
	public AudioClip dieSound;
	public AudioClip ballSound;
	public AudioClip barrelSound;
	public AudioClip boatSound;
	public AudioClip crocSound;
	public AudioClip drumSound;
	public AudioClip duckSound;
	public AudioClip hatSound;
	public AudioClip hotdogSound;
	public AudioClip melonSound;
	public AudioClip pizzaSound;
	public AudioClip pooSound;
	public AudioClip sandwichSound;
	public AudioClip subSound;
	public AudioClip turntableSound;
	public AudioClip flipflopSound;
	public AudioClip airMatressSound;
	public AudioClip canSound;
	public AudioClip[] jumpSounds;

	/// <summary>
	/// Set by the manager that woke last; Unity's overloaded comparison makes a destroyed instance
	/// equal null, so calls then do nothing.
	/// </summary>
	static TurtleTroubleAudioManager instance = null;

	void Awake()
	{
		instance = this;
	}

	public static void StartFlySound()
	{
		if (instance != null)
		{
			AudioManager.Instance.PlaySFX(instance.flySound, true, 1);
		}
	}

	public static void StopFlySound()
	{
		if (instance != null)
		{
			AudioManager.Instance.StopLoopingSFX(1);
		}
	}

	public static void PlayDieSound()
	{
		if (instance != null)
		{
			AudioManager.Instance.PlaySFX(instance.dieSound, false, 0);
		}
	}

	public static void PlayJumpSound()
	{
		if (instance != null)
		{
			// Integer Random.Range excludes the upper bound, so any jump clip can be picked; an
			// empty array makes the index lookup throw.
			AudioManager.Instance.PlaySFX(instance.jumpSounds[UnityEngine.Random.Range(0, instance.jumpSounds.Length)], false, 0);
		}
	}

	public static void PlayFloatieSound(TurtleLandingPlatform.Type floatieType, int times = 1)
	{
		if (instance != null)
		{
			AudioClip ac;
			// Each of the platform types listed maps to its own clip; default catches only values
			// outside the enum's named members and falls back to the ball sound.
			switch(floatieType)
			{
				case TurtleLandingPlatform.Type.Barrel:
					ac = instance.barrelSound;
					break;
	            case TurtleLandingPlatform.Type.Ball:
					ac = instance.ballSound;
					break;
	            case TurtleLandingPlatform.Type.Boat:
					ac = instance.boatSound;
					break;
	            case TurtleLandingPlatform.Type.Croc:
					ac = instance.crocSound;
					break;
	            case TurtleLandingPlatform.Type.Drum:
					ac = instance.drumSound;
					break;
	            case TurtleLandingPlatform.Type.Duck:
					ac = instance.duckSound;
					break;
	            case TurtleLandingPlatform.Type.Hat:
					ac = instance.hatSound;
					break;
	            case TurtleLandingPlatform.Type.Melon:
					ac = instance.melonSound;
					break;
	            case TurtleLandingPlatform.Type.Sub:
					ac = instance.subSound;
					break;
	            case TurtleLandingPlatform.Type.Turntable:
					ac = instance.turntableSound;
					break;
	            case TurtleLandingPlatform.Type.FlipFlop:
					ac = instance.flipflopSound;
					break;
	            case TurtleLandingPlatform.Type.AirMatress:
					ac = instance.airMatressSound;
					break;
	            case TurtleLandingPlatform.Type.Can:
					ac = instance.canSound;
					break;
	            case TurtleLandingPlatform.Type.Hotdog:
					ac = instance.hotdogSound;
					break;
	            case TurtleLandingPlatform.Type.Pizza:
					ac = instance.pizzaSound;
					break;
	            case TurtleLandingPlatform.Type.Poo:
					ac = instance.pooSound;
					break;
	            case TurtleLandingPlatform.Type.Sandwich:
					ac = instance.sandwichSound;
					break;
				default:
					ac = instance.ballSound;
					break;
			}

			AudioManager.Instance.PlaySFX(ac, false, 0);
		}
	}
}
