/*
 * Plays randomized sound effects for the shooting minigame through static methods, so callers need
 * no reference to the component. Awake stores the scene's component in a static field and
 * OnDestroy clears it. Each play method picks one clip at random from the inspector-assigned array
 * for its event and passes it to AudioManager.Instance. Cannon and ball sounds are also given a
 * random pitch.
 */
using UnityEngine;

public class TargetShootingAudio : MonoBehaviour
{

	[Header("Target hit sfx")]
	public AudioClip[] birdHit;
	public AudioClip[] bunnyHit;
	public AudioClip[] gangsterHit;
	public AudioClip[] cactusHit;
	public AudioClip[] cloudHit;
	public AudioClip[] bombHit;
	public AudioClip[] coyoteHit;
	public AudioClip[] skillshotHit;

	[Header("Target escape sfx")]
	public AudioClip[] gangsterEscape;
	public AudioClip[] bunnyEscape;
	public AudioClip[] coyoteEscape;

	[Header("Cannon sfx")]
	public AudioClip[] gunShot;

	[Header("Ball sfx")]
	public AudioClip[] ballHit;

	[Header("General escape sfx")]
	public AudioClip[] escapeWhoosh;


	/// <summary>
	/// Set by the latest Awake and cleared in OnDestroy; the play methods read their clip arrays
	/// through it, so only one component's clips are used at a time.
	/// </summary>
	private static TargetShootingAudio instance = null;

	private void Awake()
	{
		instance = this;
	}

	public static void PlayCannonShotSfx()
	{
		if (instance != null)
		{
			// Float Random.Range includes both ends, so the pitch lies between 0.95 and 1.10 and
			// repeated shots sound slightly different.
			float pitch = Random.Range(0.95f, 1.10f);
			AudioManager.Instance.PlaySFXWithPitch(GetRandomClipFrom(instance.gunShot), pitch);
		}
	}

	public static void PlayEscapeSfx(ShootingTargetType targetType)
	{
		// Only the three target kinds that have escape arrays make a sound; any other type plays
		// nothing.
		if (targetType == ShootingTargetType.Bunny)
			AudioManager.Instance.PlaySFX(GetRandomClipFrom(instance.bunnyEscape));
		else if (targetType == ShootingTargetType.Gangster)
			AudioManager.Instance.PlaySFX(GetRandomClipFrom(instance.gangsterEscape));
		else if (targetType == ShootingTargetType.Coyote)
			AudioManager.Instance.PlaySFX(GetRandomClipFrom(instance.coyoteEscape));
	}

	public static void PlayTargetHitSfx(ShootingTargetType targetType)
	{
		if (instance != null)
		{
			// Each target type maps to its own hit array; a type with no case here plays nothing.
			switch (targetType)
			{
				case ShootingTargetType.Bird:
					AudioManager.Instance.PlaySFX(GetRandomClipFrom(instance.birdHit));
					break;

				case ShootingTargetType.Bunny:
					AudioManager.Instance.PlaySFX(GetRandomClipFrom(instance.bunnyHit));
					break;

				case ShootingTargetType.Gangster:
					AudioManager.Instance.PlaySFX(GetRandomClipFrom(instance.gangsterHit));
					break;

				case ShootingTargetType.Cactus:
					AudioManager.Instance.PlaySFX(GetRandomClipFrom(instance.cactusHit));
					break;

				case ShootingTargetType.Cloud:
					AudioManager.Instance.PlaySFX(GetRandomClipFrom(instance.cloudHit));
					break;

				case ShootingTargetType.Bomb:
					AudioManager.Instance.PlaySFX(GetRandomClipFrom(instance.bombHit));
					break;

				case ShootingTargetType.Coyote:
					AudioManager.Instance.PlaySFX(GetRandomClipFrom(instance.coyoteHit));
					break;

				case ShootingTargetType.Skillshot:
					AudioManager.Instance.PlaySFX(GetRandomClipFrom(instance.skillshotHit));
					break;
			}
		}
	}

	public static void PlayBallHitSfx()
	{
		if (instance != null)
		{
			float pitch = Random.Range(0.95f, 1.10f);
			AudioManager.Instance.PlaySFXWithPitch(GetRandomClipFrom(instance.ballHit), pitch);
		}
	}

	private static AudioClip GetRandomClipFrom(AudioClip[] sfxList)
	{
		// Integer Random.Range excludes its upper bound, so with 3 clips the index is 0, 1 or 2.
		// The array must hold at least one clip, because an empty one gives index 0, which is out
		// of range.
		return sfxList[Random.Range(0, sfxList.Length)];
	}

	private void OnDestroy()
	{
		instance = null;
	}

}
