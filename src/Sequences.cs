/*
 * Builds and plays a DOTween sequence on the target: a rise with a rotation, then a squash, with a
 * sideways move across both steps.
 */
using DG.Tweening;
using UnityEngine;

public class Sequences : MonoBehaviour {
    public Transform target;

    void Start() {
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(target.DOMoveY(2, 1));
        // Join runs the rotation alongside the rise, so the first step takes 1 second.
        mySequence.Join(target.DORotate(new Vector3(0, 135, 0), 1));
        mySequence.Append(target.DOScaleY(.2f, 1));
        // Duration is 2 seconds at this point (1 second for the rise and rotation, then 1 for the
        // squash), so the relative X move starting at 0 covers both steps.
        mySequence.Insert(0, target.DOMoveX(4, mySequence.Duration()).SetRelative());
        // Plays 4 times in total, each loop reversing the one before.
        mySequence.SetLoops(4, LoopType.Yoyo);
    }
}
