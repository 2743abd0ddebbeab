/*
 * An Animator state behaviour that plays the particle system under the animated object on entering
 * a state tagged Start and stops it on entering a state tagged End; states with other tags leave
 * it as it is.
 */
using UnityEngine;

public class CatchUpParticlesBehaviour : StateMachineBehaviour
{
    private ParticleSystem particleSystem; 
    private const string startTag = "Start";
    private const string endTag = "End";

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        SetParticleSystem(animator);

        if (stateInfo.IsTag(startTag))
        {
            particleSystem.Play();
        }
        else if (stateInfo.IsTag(endTag))
        {
            particleSystem.Stop();
        }
    }
    
    private void SetParticleSystem(Animator animator)
    {
        // Looked up on the first state entry and cached; the first ParticleSystem found on the
        // Animator's object or its children is used.
        if (particleSystem == null)
            particleSystem = animator.gameObject.GetComponentInChildren<ParticleSystem>();
    }
}
