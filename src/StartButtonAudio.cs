/*
 * Gives UI events a component method that plays the menu start sting.
 */
using UnityEngine;

public class StartButtonAudio : MonoBehaviour {
    public void PlayStartButtonAudio() {
        MenuMusicManager.PlayStartSting();
    }
}
