/*
 * Gives the bounce game static sound calls that play clips set on the most recently woken
 * instance, and skips playback while none exists. Single-clip calls play their clip as set. The
 * trapeze, power-up and woo calls pick a random clip from their arrays, and the enter sound plays
 * at a random pitch.
 */
using UnityEngine;

public class BounceAudioManager : MonoBehaviour {
	private static BounceAudioManager instance;

	public AudioClip boingSound;
	public AudioClip hitTargetSound;
	public AudioClip drumRollSound;

	public AudioClip enterSound;
	public AudioClip leaveSound;

	public AudioClip[] trapezeSounds;
	public AudioClip[] powerupSounds;

	public AudioClip[] wooSounds;

	private void Awake() {
		instance = this;
	}

	#region Play Audio
	public static void PlayBoingSound() {
		if(instance != null)
			AudioManager.Instance.PlaySFX(instance.boingSound);
	}

	public static void PlayHitTargetSound() {
		if(instance != null)
			AudioManager.Instance.PlaySFX(instance.hitTargetSound);

	}
	
	public static void PlayDrumRollSound() {
		if(instance != null)
			AudioManager.Instance.PlaySFX(instance.drumRollSound);
	}
		
	public static void PlayEnterSound() {
		if(instance != null)
			AudioManager.Instance.PlaySFXWithPitch(instance.enterSound, Random.Range(0.9f, 1.5f));


	}
	
	public static void PlayLeaveSound() {
		if(instance != null)
			AudioManager.Instance.PlaySFX(instance.leaveSound);


	}
		
	public static void PlayTrapezeSound() {
		if(instance != null)
			AudioManager.Instance.PlaySFX(instance.trapezeSounds[Random.Range(0, instance.trapezeSounds.Length)]);
	}

	public static void PlayPowerUpSound() {
		if(instance != null)
			AudioManager.Instance.PlaySFX(instance.powerupSounds[Random.Range(0, instance.powerupSounds.Length)]);
	}

	public static void PlayWooSound() {
		if(instance != null)
			AudioManager.Instance.PlaySFX(instance.wooSounds[Random.Range(0, instance.wooSounds.Length)]);
	}
	#endregion
}
