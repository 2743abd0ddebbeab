/*
 * Offers static sound calls for the basketball game, played from the clips of the most recently
 * woken instance; while no instance is set, every call does nothing.
 */
using UnityEngine;

public class BasketBallerAudioManager : MonoBehaviour {
	private static BasketBallerAudioManager instance;

	public AudioClip[] cheerSounds;
	public AudioClip goalSound;
	public AudioClip fullTeamBonusSound;
	public AudioClip rapidFireBonusSound;
	public AudioClip exitSound;

	private void Awake() {
		instance = this;
	}

	public static void PlayCheerSound() {
		// Integer Random.Range excludes its upper bound, so the picked index stays inside the clip
		// array.
		if(instance != null)
			AudioManager.Instance.PlaySFX(instance.cheerSounds[Random.Range(0, instance.cheerSounds.Length)]);
	}

	public static void PlayGoalSound() {
		if(instance != null)
			AudioManager.Instance.PlaySFX(instance.goalSound);
		
	}

	public static void PlayFullTeamBonusSound() {
		if(instance != null)
			AudioManager.Instance.PlaySFX(instance.fullTeamBonusSound);
	}

	public static void PlayRapidFireBonusSound() {
		if(instance != null)
			AudioManager.Instance.PlaySFX(instance.rapidFireBonusSound);
	}

	public static void PlayExitSound() {
		if(instance != null)
			AudioManager.Instance.PlaySFX(instance.exitSound);
	}

	/// <summary>
	/// Clearing the reference makes later static calls silent instead of reaching a destroyed
	/// object.
	/// </summary>
	private void OnDestroy() {
		instance = null;
	}
}
