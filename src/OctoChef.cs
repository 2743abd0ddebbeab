/*
 * Drives the chef character: the arm animations for squirting, facial reactions with their sounds,
 * and the raycast that finds where a topping lands. The single instance is reached through static
 * methods. Topping buttons call SquirtTopping, wagons and the table call GetToppingSquirtPoint,
 * and the reaction methods are called from the controller, the wagons and the table. At timeout,
 * the ketchup and mustard arms are released.
 */
using UnityEngine;

public class OctoChef : MonoBehaviour
{
    private static OctoChef instance = null;
    
    public Animator ketchupArm;
    public Animator mustardArm;
    public Animator spiceArm;
    public Animator expression;
    public Transform[] bottleTips;

    private const string squirtParameter = "Pump_hold";
    private const string missTrigger = "Miss";
    private const string happyTrigger = "Multiplier";
    private const string disgruntledTrigger = "Puzzled";
    
    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        TimeBar.timeoutEvent += HandleTimeOutEvent;
    }

    public void HandleTimeOutEvent()
    {
        // Goes through the static instance, so whichever chef is currently registered gets its
        // arms released.
        instance.ketchupArm.SetBool(squirtParameter, false);
        instance.mustardArm.SetBool(squirtParameter, false);
    }

    public static void BeHappy()
    {
        // The reaction methods use instance without a null check, so they need a live chef.
        instance.expression.SetTrigger(happyTrigger);
        CatchUpAudioManager.PlayOctoChefHappySfx();
    }

    public static void BeConcerned()
    {
        CatchUpAudioManager.PlayInkFartSfx();
        instance.expression.SetTrigger(missTrigger);
    }

    public static void BeDisgruntled()
    {
        instance.expression.SetTrigger(disgruntledTrigger);
        CatchUpAudioManager.PlayOctoChefDisgruntledSfx();
    }

    public static void SquirtTopping(HotdogToppings topping, bool squirt)
    {
        if (instance != null)
        {
            // The sound loop starts or stops for every topping, but only ketchup and mustard have
            // an arm animation; other toppings fall to the default case.
            CatchUpAudioManager.PlaySquirtLoop(topping, squirt);
            switch (topping)
            {
                case HotdogToppings.Ketchup : instance.ketchupArm.SetBool(squirtParameter, squirt);
                    break;
                case HotdogToppings.Mustard : instance.mustardArm.SetBool(squirtParameter, squirt);
                    break;
                default : 
                    break;
            }
        }
    }

    public static bool GetToppingSquirtPoint(HotdogToppings topping, Collider2D colliderToHit, out Vector3 hitPoint)
    {
        // hitPoint stays zero when nothing is hit, so callers must check the return value.
        hitPoint = Vector3.zero;
        bool hit = false;

        if (instance != null)
        {
            // Casts 20 units straight down from the bottle tip for the topping's index. The first
            // collider hit must be the target, so anything in between blocks the squirt.
            RaycastHit2D hitInfo = Physics2D.Raycast(instance.bottleTips[(int)topping].position, Vector2.up * -1, 20);
            if (hitInfo.collider == colliderToHit)
            {
                hitPoint = hitInfo.point;
                hit = true;
            }
        }
        
        return hit;
    }

    void OnDestroy()
    {
        instance = null;
        TimeBar.timeoutEvent -= HandleTimeOutEvent;
    }
}
