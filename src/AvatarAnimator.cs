/*
 * Drives an avatar's taunts and speech bubbles. It takes the Animator and AudioSource from its own
 * GameObject. The bubble animator is optional and supplied later; bubble calls do nothing until it
 * is set.
 */
using UnityEngine;

public class AvatarAnimator : MonoBehaviour {
    private Animator avatarRigAnimator;
    private AudioSource avatarAudioSrc;
    private AvatarSpeechBubbleAnimator speechBubbleAnimator;

    void Awake() {
        avatarRigAnimator = GetComponent<Animator>();
        avatarAudioSrc = GetComponent<AudioSource>();
    }

    public void SetSpeechBubbleAnimator(AvatarSpeechBubbleAnimator animator) {
        this.speechBubbleAnimator = animator;
    }

    public void ShowReadyBubble(bool show) {
        if (speechBubbleAnimator != null) {
            speechBubbleAnimator.ShowReadyBubble(show);
        }
    }

    public void ShowChoosingGameBubble(bool show) {
        if (speechBubbleAnimator != null) {
            speechBubbleAnimator.ShowChoosingGameBubble(show);
        }
    }

    /// <summary>
    /// The taunt's name is used as the Animator state to play and as the file name of its sound.
    /// </summary>
    public void Taunt(TauntItem taunt) {
        avatarRigAnimator.Play(taunt.name);
        PlayTauntSFX(taunt.name);
        if (speechBubbleAnimator != null) {
            speechBubbleAnimator.ShowTaunt(taunt);
        }
    }

    private void PlayTauntSFX(string name) {
        // Stopping first cuts off any taunt sound that is still playing before the clip is
        // replaced.
        avatarAudioSrc.Stop();

        // Looks up "Sfx/Taunts/" plus the name. A missing sound only logs an error, but a resource
        // that isn't an AudioClip makes the cast throw.
        Object tauntSound = Resources.Load("Sfx/Taunts/" + name);
        if (tauntSound != null) {
            avatarAudioSrc.clip = (AudioClip)tauntSound;
            avatarAudioSrc.Play();
        } else {
            Debug.LogError("No SFX found for taunt " + name + "!");
        }
    }
}
