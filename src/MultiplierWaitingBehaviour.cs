/*
 * Animator state hook that hides the multiplier's elements while the state runs and shows them
 * again on exit, caching the Multiplier found on the animator's object.
 */
using UnityEngine;

public class MultiplierWaitingBehaviour : StateMachineBehaviour {
    Multiplier multiplier;

    void SetMultiplier(Animator animator) {
        // The lookup runs once; if no Multiplier is found it retries on the next enter.
        if(multiplier == null) {
            multiplier = animator.gameObject.GetComponent<Multiplier>();
        }
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        SetMultiplier(animator);
        if(multiplier != null) {
            multiplier.Activate(false);
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Relies on OnStateEnter having cached the reference; no lookup happens here.
        if (multiplier != null) {
            multiplier.Activate(true);
        }
    }
}
