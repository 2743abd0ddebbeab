/*
 * Tells the assigned target it has moved out whenever the animator enters this state.
 */
using UnityEngine;

public class TargetShootingTargetSMBehaviour : StateMachineBehaviour {

	public TargetShootingTarget target;

	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if( target != null )
			target.OnTargetMovedOut();
	}
}
