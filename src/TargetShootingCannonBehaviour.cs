/*
 * Animator state behaviour that marks the cannon ready to fire again whenever the state it is
 * attached to exits.
 */
using UnityEngine;

public class TargetShootingCannonBehaviour : StateMachineBehaviour 
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		TargetShootingCannon.Instance.ReadyToFire = true;
	}
}
