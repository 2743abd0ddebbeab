/*
 * Drives a walrus that drinks queued glasses. While WAITING, Update takes the first glass in
 * drinksToDrink, tweens the head so the straw reaches the glass, drains the liquid and hands the
 * glass to DrinkSlideGameController. After each drink it either waits for the next glass or, with
 * the queue empty, moves back to its start position and resumes idle animations.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DrinkSlideWalrus : MonoBehaviour
{
    public static DrinkSlideWalrus instance;

    public Transform headBone;
    public Transform strawTarget;
    public float targetX;
    public float targetY;

    public List<DrinkSlideGlass> drinksToDrink;

    public enum State
    {
        DRINKING,
        WAITING,
        MOVINGBACK
    }
    public State state;

    public Animator animBody;
    public Animator animMouth;
    public Transform mouthIdle;
    public Transform mouthDrinking;
    public Transform lArmUpper;
    public Transform lArmLower;
    public Transform rArmUpper;
    public Transform rArmLower;

    private DrinkSlideGlass currentDrink;
    private Transform currentDrinkLiquid;
    private Vector3 strawOffset;
    private Vector3 startPos;
    private float timer;
    /// <summary>
    /// These are the arm bones' rest rotations, read in Awake before anything tweens them; each
    /// drink turns the arms back to them.
    /// </summary>
    public Vector3 lArmUpperRot;
    public Vector3 lArmLowerRot;
    public Vector3 rArmUpperRot;
    public Vector3 rArmLowerRot;

    void Awake()
    {        
        lArmUpperRot = lArmUpper.transform.localEulerAngles;
        lArmLowerRot = lArmLower.transform.localEulerAngles;
        rArmUpperRot = rArmUpper.transform.localEulerAngles;
        rArmLowerRot = rArmLower.transform.localEulerAngles;
    }

    void Start()
    {
        animMouth.enabled = false;
        timer = 0f;
        state = State.WAITING;
        startPos = headBone.position;
        drinksToDrink = new List<DrinkSlideGlass>();

        if (!instance)
        {
            instance = this;
        }

        // Offset from the straw tip to the head bone; adding it to a glass's straw target gives
        // where the head must go.
        strawOffset = headBone.position - strawTarget.position;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void PlayRandomIdleAnimation()
    {
        // Integer Random.Range excludes its upper bound, so IdleAnim gets 1, 2 or 3;
        // ResetBodyAnimInt sets it back to 0.
        animBody.SetInteger("IdleAnim", Random.Range(1, 4));
    }

    void ResetBodyAnimInt()
    {
        timer = 0f;
        animBody.SetInteger("IdleAnim", 0);
    }

    void EvaluateDrink(DrinkSlideGlass glass)
    {
        // Update calls this only in WAITING, where the second clause admits any glass, including
        // currentDrink.
        if (currentDrink != glass || (currentDrink == glass && state.Equals(State.WAITING)))
        {
            state = State.DRINKING;
            currentDrink = glass;
            currentDrinkLiquid = currentDrink.GetLiquid();
            Drink(currentDrink);
        }
    }

    void Drink(DrinkSlideGlass glass)
    {
        MoveMouthToDrink(glass.GetStrawTarget(), 0.25f);
    }

    void MoveMouthToDrink(Vector3 target, float duration)
    {
        Sequence armsSequ = DOTween.Sequence();
        armsSequ.Join(lArmUpper.transform.DOLocalRotate(lArmUpperRot, .2f));
        armsSequ.Join(lArmLower.transform.DOLocalRotate(lArmLowerRot, .2f));
        armsSequ.Join(rArmUpper.transform.DOLocalRotate(rArmUpperRot, .2f));
        armsSequ.Join(rArmLower.transform.DOLocalRotate(rArmLowerRot, .2f));
        armsSequ.Play();

        Sequence mouthSequ = DOTween.Sequence();
        // Only x and y are tweened, so the head keeps its z; completion starts the drinking
        // animation.
        mouthSequ.Join(headBone.DOMoveX(target.x + strawOffset.x, duration));
        mouthSequ.Join(headBone.DOMoveY(target.y + strawOffset.y, duration));
        mouthSequ.OnComplete(()=>{
            PlayDrinkAnimation();
        });
        mouthSequ.Play();
    }

    void MoveHeadToPosition(Vector3 target, float duration)
    {
        Sequence mouthSequ = DOTween.Sequence();
        mouthSequ.Join(headBone.DOMoveX(target.x, duration));
        mouthSequ.Join(headBone.DOMoveY(target.y, duration));
        mouthSequ.OnComplete(()=>{
            PlayDefaultIdleAnim();
        });
    }

    void PlayDefaultIdleAnim()
    {
        state = State.WAITING;
        ResetBodyAnimInt();
        animBody.enabled = true;
        animBody.Play("ValrossIDLE", -1, 0f);
    }

    void PlayDrinkAnimation()
    {
        mouthIdle.gameObject.SetActive(false);
        mouthDrinking.gameObject.SetActive(true);
        animMouth.enabled = true;

        // Drinking time scales with the liquid's height. A glass at y-scale 1 takes 1.2 s and
        // plays the double slurp, while one at 0.5 takes 0.6 s and plays a single slurp.
        float duration = 1.2f * currentDrinkLiquid.localScale.y;
        if(duration >= 1f)
        {
            DrinkSlideAudioManager.instance.PlayWalrussSlurpTwice();
        }
        else
        {
            DrinkSlideAudioManager.instance.PlayWalrussSlurp();
        }
        DrinkSlideGameController.instance.CollectGlassWithDelay(currentDrink, duration);

        currentDrinkLiquid.DOScaleY(0f, duration);

        // The extra 0.05 s places CheckForDrinks just after the drain tween ends.
        this.WaitAndThen(duration + .05f, () => {
            CheckForDrinks();
        });
    }

    void CheckForDrinks()
    {
        currentDrink = null;
        animMouth.enabled = false;
        mouthIdle.gameObject.SetActive(true);
        mouthDrinking.gameObject.SetActive(false);

        // If more glasses are queued, WAITING lets the next Update start the next drink without
        // returning the head. Otherwise MOVINGBACK keeps Update idle until the return tween's
        // completion sets WAITING again.
        if (drinksToDrink.Count > 0)
        {
            state = State.WAITING;
        }
        else
        {
            state = State.MOVINGBACK;
            MoveHeadToPosition(startPos, 0.25f);
        }
    }

    void Update()
    {
        if (state.Equals(State.WAITING))
        {
            if (drinksToDrink.Count > 0)
            {
                animBody.enabled = false;
                EvaluateDrink(drinksToDrink[0]);
            }
            else if (state.Equals(State.WAITING) && timer > 5f)
            {
                timer = 0f;
                PlayRandomIdleAnimation();
            }
            else
            {
                // The idle timer counts only while waiting with nothing to drink; after more than
                // 5 s a random idle plays and the count restarts.
                timer += Time.deltaTime;
            }
        }
    }
}
