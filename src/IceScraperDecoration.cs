/*
 * A scene decoration that fires once: Activate sets its animator trigger and plays its clip, each
 * only if set, then sets hasBeenActivated so later calls do nothing.
 */
using UnityEngine;

public class IceScraperDecoration : MonoBehaviour {
    public Animator mAnimator;
    public AudioClip mAudioClip;

    public float indent;

    /// <summary>
    /// Its own y plus indent.
    /// </summary>
    public float activationPos 
    {
        get
        {
            return gameObject.transform.position.y + indent;
        }
    }

    public bool hasBeenActivated;

    public virtual void Activate()
    {
        if (!hasBeenActivated)
        {
            if (mAnimator != null)
            {
                mAnimator.SetTrigger("Activate");
            }

            if (mAudioClip != null)
            {
                AudioManager.Instance.PlaySFX(mAudioClip, false, 0);
            }

            hasBeenActivated = true;
        }
    }
}
