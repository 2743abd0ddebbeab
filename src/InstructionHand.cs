/*
 * Toggles the two swipe-hint arrows: peel for a swipe down and discard for a swipe right. Reset
 * hides both.
 */
using UnityEngine;

public class InstructionHand : MonoBehaviour {
    public GameObject peelArrow;
    public GameObject discardArrow;

    public void PlaySwipeDownAnimation() {
        peelArrow.SetActive(true);
    }

    public void PlaySwipeRightAnimation() {
        discardArrow.SetActive(true);
    }

    public void Reset() {
        peelArrow.SetActive(false);
        discardArrow.SetActive(false);
    }
}
