/*
 * Recolours and animates the crab that rides the ring. It also exposes the crab's transform
 * statically, which is null when no crab exists, so other objects can read its position. Electrify
 * and Walk act only when the requested state differs from the stored one, so repeated calls cost
 * nothing. Walking stops when the timer runs out, and the timeout handler is unsubscribed on
 * destroy.
 */
using DG.Tweening;
using UnityEngine;

public class RingBearerCrab : MonoBehaviour 
{
    public Color normalMainColor, normalShadowColor, electrifiedMainColor, electrifiedShadowColor;

    static RingBearerCrab instance = null;
    /// <summary>
    /// isWalking starts true, so a Walk(true) call before any Walk(false) leaves the animator
    /// parameter unchanged.
    /// </summary>
    bool isElectrified, isWalking = true;

    public static Transform Transform { get { return instance == null ? null : instance.mTransform; } }

    ShaderBuddyRecolorR[] recolorableParts;
    Animator animator;
    int walkParameterHash;
    Transform mTransform;

    private void Awake()
    {
        instance = this;
        recolorableParts = GetComponentsInChildren<ShaderBuddyRecolorR>();
        animator = GetComponent<Animator>();
        walkParameterHash = Animator.StringToHash("Walk");
        mTransform = transform;
    }

    private void Start() 
    {
        TimeBar.timeoutEvent += HandleTimeOutEvent;
    }

    public void HandleTimeOutEvent()
    {
        Walk(false);
    }

    public void Electrify(bool electrify)
    {
        if(electrify != isElectrified)
        {
            for(int i = 0; i < recolorableParts.Length; i++)
            {
                recolorableParts[i].color = electrify ? electrifiedMainColor : normalMainColor; 
                recolorableParts[i].shadingColor = electrify ? electrifiedShadowColor : normalShadowColor; 
                // Colour changes are applied to each part only through this explicit update.
                recolorableParts[i].ManualUpdate();
            }

            isElectrified = electrify;
        }
    }

    public void Walk(bool walk)
    {
        if(walk != isWalking)
        {
            animator.SetBool(walkParameterHash, walk);
            isWalking = walk;
        }
    }

    private void OnDestroy()
    {
        instance = null;
        TimeBar.timeoutEvent -= HandleTimeOutEvent;
    }
}
