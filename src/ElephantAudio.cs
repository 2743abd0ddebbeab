/*
 * Exposes the drum roll, enter and leave sounds as instance methods that forward to
 * BounceAudioManager.
 */
using UnityEngine;

public class ElephantAudio : MonoBehaviour
{
	public void PlayDrumRoll()
	{
		BounceAudioManager.PlayDrumRollSound();
	}

	public void PlayEnterSound()
	{
		BounceAudioManager.PlayEnterSound();
	}

	public void PlayLeaveSound()
	{
		BounceAudioManager.PlayLeaveSound();
	}
}
