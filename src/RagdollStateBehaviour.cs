/*
 * On entering its animator state, caches the FrogProjectile on the animator's object once, turns
 * the animator off and makes the frog a ragdoll.
 */
using UnityEngine;

public class RagdollStateBehaviour : StateMachineBehaviour {
	FrogProjectile frogProjectile;

	void SetFrogProjectile(Animator animator)
	{
		if(frogProjectile == null)
		{
			frogProjectile = animator.gameObject.GetComponent<FrogProjectile>();
		}
	}

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		SetFrogProjectile(animator);
		animator.enabled = false;
		frogProjectile.MakeRagdoll(true);
	}
}
