/*
 * Static front for this minigame's sound effects, backed by the instance set in Awake and cleared
 * in OnDestroy. Each static method returns without sound while no instance exists. One-shot clips
 * go through AudioManager, and the looping squirt sounds are AudioSources on this object that are
 * started and stopped directly.
 */
using UnityEngine;

public class CatchUpAudioManager : MonoBehaviour
{
	private static CatchUpAudioManager instance;

	public AudioClip squirt;
	public AudioClip inkFart;
	public AudioClip[] happyOctoChef;
	public AudioClip[] disgruntledOctoChef;
	public AudioSource[] squirtLoopAudios;

	void Awake()
	{
		// A second instance replaces the first here, and destroying either one clears the static
		// reference.
		instance = this;
	}

	public static void PlaySquirtSfx()
	{
		if( instance != null )
		{
			AudioManager.Instance.PlaySFX( instance.squirt, false, 0 );
		}
	}

	public static void PlayInkFartSfx()
	{
		if( instance != null )
		{
			AudioManager.Instance.PlaySFX( instance.inkFart, false, 0 );
		}
	}

	public static void PlayOctoChefHappySfx()
	{
		if( instance != null )
		{
			// Random.Range(0, 100) gives 0 to 99 and the remainder picks a clip; with 3 clips, 57
			// selects index 0. The array must not be empty.
			int index = Random.Range( 0, 100 ) % instance.happyOctoChef.Length;
			AudioManager.Instance.PlaySFX( instance.happyOctoChef[ index ], false, 0 );
		}
	}

	public static void PlayOctoChefDisgruntledSfx()
	{
		if( instance != null )
		{
			int index = Random.Range( 0, 100 ) % instance.disgruntledOctoChef.Length;
			// Pitch varies from 0.95 to 1.1 so repeated complaints sound a little different.
			float pitch = Random.Range( 0.95f, 1.1f );
			AudioManager.Instance.PlaySFXWithPitch( instance.disgruntledOctoChef[ index ], pitch, false, 0 );
		}
	}

	public static void PlaySquirtLoop( HotdogToppings topping, bool play )
	{
		if( instance != null )
		{
			if( play )
			{
				// The topping's enum value is the array index, so the sources must be ordered like
				// HotdogToppings.
				instance.squirtLoopAudios[ (int)topping ].Play();
			}
			else
			{
				instance.squirtLoopAudios[ (int)topping ].Stop();
			}
		}
	}

	void OnDestroy()
	{
		instance = null;
	}
}
