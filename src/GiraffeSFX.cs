/*
 * Gives instance methods that forward to the basketball audio manager's static cheer and exit
 * sounds.
 */
using UnityEngine;

public class GiraffeSFX : MonoBehaviour {
	public void PlayCheer() {
		BasketBallerAudioManager.PlayCheerSound();
	}

	public void PlayExitSound() {
		BasketBallerAudioManager.PlayExitSound();
	}
}
