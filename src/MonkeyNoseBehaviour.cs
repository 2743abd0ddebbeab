/*
 * Animator state callback: when its state exits, it stops the monkey's animator, hands the nose to
 * physics and sets the eyes to follow the closest target.
 */
using UnityEngine;

public class MonkeyNoseBehaviour : StateMachineBehaviour
{
    public PopcornMonkey monkey;

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(monkey != null)
        {
            monkey.EnableAnimator(false);
            monkey.EnableNose(true);
            monkey.eyes.SetEyeBehaviour(EyeBehaviour.LookAtClosestEyeTarget);
        }
    }
}
