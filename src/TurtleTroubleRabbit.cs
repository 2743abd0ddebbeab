/*
 * Drives the player rabbit through a state machine. It is READY while riding a turtle, JUMPING in
 * flight, SLIDINGOFF after a wall push and RECOVERING while diving and respawning. During flight,
 * Update scrolls the world through TurtleTroubleRowManager, spends fuel and steers by tilt. On
 * landing, LookForTurtle either parents the rabbit to a turtle and scores it, or calls
 * FallIntoWater. That starts a dive tween ending in PutRabbitBackIntoGame, which returns the
 * rabbit to READY. Time spent alive raises the score multiplier.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;

public class TurtleTroubleRabbit : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the input manager reads state and calls the flight methods through it.
    /// </summary>
    public static TurtleTroubleRabbit instance;

    public Transform hand;

    public float horizontalMovementLength = 0;
    public float movementTime = 0;

    public enum State { READY, JUMPING, SLIDINGOFF, RECOVERING }
    public State state;

    // Water Material Properties
    public AnimateMultipleExposedUV waterEditor;

    Vector3 orgHandPos;
    Collider2D turtleCollider;
    public Transform mSprite;
    public Transform mShadowSprite;
    public CircleCollider2D mCollider;
    Transform lastParent;

    float distanceTraveled = 0f;
    public float flyingFuel;
    /// <summary>
    /// Full fuel is six times rowDistance, measured in the same units flyingSpeed subtracts each
    /// frame.
    /// </summary>
    private float flyingFuelMax { get { return flyingDistanceMaxRows * rowManager.rowDistance; } }
    private float flyingFuelRefillSpeed { get { return flyingFuelMax / 2; } }
    /// <summary>
    /// Three units per second scaled by frame time, for example 0.05 per frame at 60 fps. So a jump
    /// lasts fuel / 3 seconds.
    /// </summary>
    private static float flyingSpeed { get { return 3f * Time.deltaTime; } }
    /// <summary>
    /// Fuel at takeoff. Half of it marks the top of the arc, and flyingDistanceMax / 2 / 3 is how
    /// many seconds each half lasts.
    /// </summary>
    private float flyingDistanceMax;
    private bool goingUp = true;
    private float axisSpeed = 0;
    /// <summary>
    /// Counts only while aliveTimerOn, which StartFlying sets and FallIntoWater clears.
    /// </summary>
    private float aliveTimer = 0;
    private bool aliveTimerOn = false;
    private static float respawnDelay = 2f;

    private static float flyingDistanceMaxRows = 6;

    public Animator mAnimator;

    private static float scaleSpeed = .25f;
    private Vector3 mSpriteScale;
    private static float multiplierTimerIndent = 15f;
    private static float shadowZenithPosition = 2f;
    private GameObject previousFloatie;

    private TurtleLandingPlatform.Type rowType;
    private static float floatiesInARowRequired = 3;
    private static int floatiesInARowBonus = 100;
    private static int floatiesInARowUncommonBonus = 200;
    private static int floatieCommonBonus = 25;
    private static int floatieUncommonBonus = 50;
    private static int floatieRareBonus = 75;

    private static int sectionBonus = 100;

    private int floatiesInRow = 0;
    private bool isHandOnScreen = false;

    /// <summary>
    /// Steering limits: the rabbit stays between x = -2 and 2. Tilt is clamped to 0.5 and scaled by
    /// 0.25, so a step is at most 0.125 units per frame.
    /// </summary>
    private static float maxValueXLeft = -2;
    private static float maxValueXRight = 2;
    private static float xMovementMax = .5f;
    private static float xSpeedMultiplier = .25f;

    TurtleTroubleRowManager rowManager;

    // Use this for initialization
    void Awake()
    {
        // Needs a SYSTEMS object with the row manager, and must run before flyingFuel is set
        // below, because flyingFuelMax reads rowManager.rowDistance.
        rowManager = GameObject.Find("SYSTEMS").GetComponent<TurtleTroubleRowManager>();
        instance = this;
        // Starting in RECOVERING lets the controller's first PutRabbitBackIntoGame call bring the
        // rabbit in.
        state = State.RECOVERING;
        orgHandPos = hand.position;
        mSpriteScale = mSprite.localScale;
        flyingFuel = flyingFuelMax;
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The distortion texture scrolls every frame, so the water moves even while the rabbit
        // stands still.
        SetWaterTexture("_DistortionTexture_ST", new Vector2(Time.deltaTime / 2, Time.deltaTime / 2));

        if (Input.acceleration.x < 0 && state == State.JUMPING)
        {
            // Example: a tilt of -0.3 gives max(-0.3, -0.5) * 0.25 = -0.075, which is negated to a
            // step of 0.075 toward x = -2. MoveTowards never passes the limit.
            axisSpeed = (Mathf.Max(Input.acceleration.x, (xMovementMax * -1)) * xSpeedMultiplier) * -1;
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(maxValueXLeft, transform.position.y, transform.position.z), axisSpeed);
        }
        else if (Input.acceleration.x > 0 && state == State.JUMPING)
        {
            axisSpeed = (Mathf.Min(Input.acceleration.x, xMovementMax) * xSpeedMultiplier);
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(maxValueXRight, transform.position.y, transform.position.z), axisSpeed);
        }
        else
            axisSpeed = 0;

        // While sliding, LookForTurtle runs each frame and finds the same turtle. AttachToTurtle
        // only acts in JUMPING, so the rabbit stays SLIDINGOFF until the overlap ends, and then it
        // falls in.
        if (state.Equals(State.SLIDINGOFF))
        {
            if (turtleCollider)
            {
                if (turtleCollider.bounds.Intersects(mCollider.bounds))
                    LookForTurtle();
                else
                    FallIntoWater();
            }
            else
                FallIntoWater();
        }
        else if (state == State.JUMPING)
        {
            SetWaterTexture("_CausticsTexture_ST", new Vector2(0, flyingSpeed * .35f));
            SetWaterTexture("_DistortionTexture_ST", new Vector2(0, flyingSpeed * .35f));

            // The rabbit stays put on screen; rows and background move down instead, by the amount
            // spent as fuel.
            rowManager.MoveGameDown(flyingSpeed);
            flyingFuel -= flyingSpeed;
            distanceTraveled += flyingSpeed;
            // At half the flight length the arc turns down. The sprite shrinks back and the shadow
            // returns under the rabbit over the remaining half of the flight time.
            if (distanceTraveled >= flyingDistanceMax / 2 && goingUp)
            {
                goingUp = false;
                mSprite.DOScale(mSpriteScale, flyingDistanceMax / 2 / 3f);
                mShadowSprite.DOLocalMoveX(0, flyingDistanceMax / 2 / 3f, false);
                mShadowSprite.DOLocalMoveY(0, flyingDistanceMax / 2 / 3f, false);
            }
            // Running out of fuel lands the rabbit the same way releasing the touch does.
            if (flyingFuel <= 0)
            {
                EndFlying();
            }
        }

        if (aliveTimerOn)
        {
            aliveTimer += Time.deltaTime;
            // Every 15 seconds alive the multiplier steps up, until it reaches x3, and turtle
            // speed is recomputed from it.
            if (aliveTimer >= multiplierTimerIndent && ScoreCounter.GetMultiplier() != ScoreMultiplier.x3)
            {
                ScoreCounter.IncreaseMultiplier(true, MessagePosition.Custom, 250);
                rowManager.SetSpeedByMultiplier();
                aliveTimer = 0;
            }
        }
    }


    public void Unparent()
    {
        // Only a real parent is recorded, so lastParent keeps the turtle last ridden after
        // detaching.
        if (gameObject.transform.parent)
        {
            lastParent = gameObject.transform.parent;
        }
        gameObject.transform.SetParent(null);
    }

    public void LookForTurtle()
    {
        turtleCollider = null;
        // A zero-direction CircleCastNonAlloc works as an overlap test at the collider's world
        // centre and fills at most five hits. Slots it leaves unfilled keep a null collider, which
        // the loop skips.
        RaycastHit2D[] hits = new RaycastHit2D[5];
        Physics2D.CircleCastNonAlloc(((Vector2)transform.position + mCollider.offset), mCollider.radius, Vector2.zero, hits);
        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider != null && hit.collider.tag.Equals("TurtleTroubleTurtle"))
            {
                if (hit.collider.bounds.Intersects(mCollider.bounds))
                {
                    turtleCollider = hit.collider;
                    // The first tagged turtle whose bounds overlap wins. If none does, the rabbit
                    // falls in.
                    AttachToTurtle(turtleCollider);
                    return;
                }
            }
        }
        FallIntoWater();
    }

    public void AttachToTurtle(Collider2D coll)
    {
        // Only a landing from a jump attaches; calls made while READY or SLIDINGOFF change
        // nothing.
        if (state.Equals(State.JUMPING))
        {
            // Snaps y to the nearest whole unit, then parents the rabbit so it rides along with
            // the turtle.
            transform.position = new Vector3(transform.position.x, Mathf.Round(transform.position.y), transform.position.z);
            gameObject.transform.SetParent(coll.gameObject.transform);
            state = State.READY;
            // Landing again on the same floatie scores nothing. The collider's object must carry a
            // TurtleLandingPlatform.
            if (coll.gameObject != previousFloatie)
            {
                CheckTypeScore(coll.gameObject.GetComponent<TurtleLandingPlatform>().mType, coll.gameObject.GetComponent<TurtleLandingPlatform>().mRarity);
            }
            previousFloatie = coll.gameObject;
        }

    }

    public void StartFlying()
    {
        Unparent();
        MoveHandOffScreen();
        state = State.JUMPING;
        mAnimator.SetTrigger("TakeOff");
        // Flight length is the fuel held at takeoff; EndFlying and FallIntoWater refill it to the
        // maximum.
        flyingDistanceMax = flyingFuel;
        goingUp = true;
        // Rise tweens: over the first half of the flight the sprite grows to 1.5x and the shadow
        // moves to (2, -1).
        mSprite.DOScale(mSpriteScale * 1.5f, flyingDistanceMax / 2 / 3f);
        mShadowSprite.DOLocalMoveX(shadowZenithPosition, flyingDistanceMax / 2 / 3f, false);
        mShadowSprite.DOLocalMoveY(shadowZenithPosition / 2 * -1, flyingDistanceMax / 2 / 3f, false);
        aliveTimerOn = true;
        TurtleTroubleAudioManager.PlayJumpSound();
        TurtleTroubleAudioManager.StartFlySound();
    }

    public void EndFlying()
    {
        // Refills fuel and kills the flight tweens, so they don't compete with the 0.25-second
        // landing tweens.
        distanceTraveled = 0;
        flyingFuel = flyingFuelMax;
        mAnimator.SetTrigger("Land");
        mSprite.DOKill();
        mSprite.DOScale(mSpriteScale, scaleSpeed);
        mShadowSprite.DOKill();
        mShadowSprite.DOLocalMoveX(0, scaleSpeed, false);
        mShadowSprite.DOLocalMoveY(0, scaleSpeed, false);
        // Must run while the state is still JUMPING, because AttachToTurtle and FallIntoWater both
        // branch on it.
        LookForTurtle();
        TurtleTroubleAudioManager.StopFlySound();
    }

    public void WallCollision()
    {
        // A wall knocks a standing rabbit into SLIDINGOFF and a jumping one passes over. A sliding
        // one falls in, and FallIntoWater ignores a recovering one.
        if (state.Equals(State.READY))
        {
            state = State.SLIDINGOFF;
            Unparent();
        }
        else if (!state.Equals(State.JUMPING))
        {
            FallIntoWater();
        }
    }

    public void FallIntoWater()
    {
        // Acts once per fall: while RECOVERING, further calls do nothing until the respawn rise
        // completes.
        if (state.Equals(State.JUMPING) || state.Equals(State.READY) || state.Equals(State.SLIDINGOFF))
        {
            Unparent();
            // A jumping rabbit has no parent, so Unparent leaves lastParent as the turtle it
            // jumped from, and the rabbit is put back under that turtle.
            if (state.Equals(State.JUMPING))
            {
                if (lastParent)
                    gameObject.transform.SetParent(lastParent);
            }
            state = State.RECOVERING;
            // Dive: sink to z = 2 over 0.5 s, move to (0, -6, 1), bring z back to 0, then rise to
            // y = -3 over respawnDelay seconds.
            Sequence dive = DOTween.Sequence();
            dive.Append(transform.DOMoveZ(2, .5f).SetEase(Ease.OutSine));
            dive.Append(transform.DOMove(new Vector3(0, -6, 1), .1f));
            dive.Append(transform.DOMoveZ(0, .1f));
            dive.OnComplete(() => PutRabbitBackIntoGame(respawnDelay));
            dive.Play();
            aliveTimerOn = false;
            aliveTimer = 0;
            flyingFuel = flyingFuelMax;
            // A fall drops the multiplier to x1 and recomputes turtle speed.
            if (ScoreCounter.GetMultiplier() != ScoreMultiplier.x1)
            {
                ScoreCounter.SetMultiplier(ScoreMultiplier.x1, true, MessagePosition.Mid, 0f);
                rowManager.SetSpeedByMultiplier();
            }
            // Clears a Land trigger that EndFlying may have set just before reaching here through
            // LookForTurtle.
            mAnimator.ResetTrigger("Land");
            mAnimator.SetTrigger("InWater");
            TurtleTroubleAudioManager.PlayDieSound();
        }
    }

    public void PutRabbitBackIntoGame(float time)
    {
        // Does nothing once the game has stopped, so a fall after the time-out leaves the rabbit
        // RECOVERING.
        if (state.Equals(State.RECOVERING) && MiniGameController.Current.GameIsRunning())
        {
            Unparent();
            floatiesInRow = 0;
            // The hand rides up with the rabbit and stays on screen until the next takeoff.
            isHandOnScreen = true;
            hand.SetParent(transform);
            // READY is set only when the rise ends, so touches during the rise are ignored.
            transform.DOMoveY(-3, time).SetEase(Ease.OutSine).OnComplete(
            () =>
            {
                state = State.READY;
            });

        }
    }

    public void MoveHandOffScreen()
    {
        // The flag keeps repeated takeoffs from restarting the hand's 1-second return tween.
        if (isHandOnScreen)
        {
            hand.SetParent(null);
            hand.DOMove(orgHandPos, 1);
            isHandOnScreen = false;
        }
    }

    private void CheckTypeScore(TurtleLandingPlatform.Type type, TurtleLandingPlatform.Rarity rarity)
    {
        if (MiniGameController.Current.GameIsRunning())
        {
            // Base points per landing are 75 for rare, 50 for uncommon and 25 for common. Only
            // rare landings show the floatie's name.
            if (rarity == TurtleLandingPlatform.Rarity.Rare)
            {
                ScoreCounter.UpdateCounter(floatieRareBonus, false, false);
            }
            else if (rarity == TurtleLandingPlatform.Rarity.Uncommon)
            {
                ScoreCounter.UpdateCounter(floatieUncommonBonus, false, false);
            }
            else
            {
                ScoreCounter.UpdateCounter(floatieCommonBonus, false, false);
            }

            if (rarity == TurtleLandingPlatform.Rarity.Rare)
            {
                ScoreCounter.ShowMessageAndScoreAtPosition(transform.position, TurtleTroubleFloaties.GetNiceString(type) + "!", false, ScoreTextSize.Medium);
            }
            else
            {
                ScoreCounter.ShowScoreNotificationAtPosition(transform.position, ScoreTextSize.Medium);
            }

            TurtleTroubleAudioManager.PlayFloatieSound(type);

            CheckForFloatiesInARowBonus(type, rarity);
        }
    }

    //BONUSES

    private void CheckForFloatiesInARowBonus(TurtleLandingPlatform.Type type, TurtleLandingPlatform.Rarity rarity)
    {
        // A streak counts consecutive scored landings of one type; a different type restarts it at
        // 1.
        if (type == rowType)
        {
            floatiesInRow++;
        }
        else
        {
            floatiesInRow = 1;
            rowType = type;
        }

        // Example: three Barrels score 25 each, plus 100 on the third. Three uncommon floaties pay
        // 200 and three rare ones 300. The counter then drops to 0, so a fourth Barrel starts a
        // new streak at 1.
        if (floatiesInRow == floatiesInARowRequired)
        {
            int amount = floatiesInARowBonus;

            string niceString;
            if (type == TurtleLandingPlatform.Type.Hat)
            {
                niceString = "Hat Trick!";
            }
            else
            {
                niceString = "3x " + TurtleTroubleFloaties.GetNiceString(rowType) + "!";
            }

            if (rarity == TurtleLandingPlatform.Rarity.Rare)
            {
                amount = floatiesInARowUncommonBonus + floatiesInARowBonus;
            }
            else if (rarity == TurtleLandingPlatform.Rarity.Uncommon)
            {
                amount = floatiesInARowUncommonBonus;
            }
            ScoreCounter.UpdateCounter(amount, false, false);
            ScoreCounter.ShowBonusNotification(niceString, MessagePosition.Custom, -50f);

            floatiesInRow = 0;
        }
    }

    /// <summary>
    /// Adds to the offset half (z, w) of the texture's scale-offset vector and wraps each value by
    /// one. For example, 0.98 + 0.05 = 1.03 becomes 0.03.
    /// </summary>
    private void SetWaterTexture(string textureName, Vector2 offsetIncrease)
    {
        Vector4 texProps = waterEditor.GetTexturePropertyBlock(textureName);
        texProps.z += offsetIncrease.x;
        texProps.w += offsetIncrease.y;

        if (texProps.z >= 1.0f)
            texProps.z -= 1.0f;

        if (texProps.w >= 1.0f)
            texProps.w -= 1.0f;

        waterEditor.SetTexturePropertyBlock(textureName, texProps);
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        // Leaving a flag line pays 100 once. The collider is switched off until the row manager
        // re-enables it on a reused row.
        if (collision.gameObject.name == "FlagCollider")
        {
            if (MiniGameController.Current.GameIsRunning())
            {
                ScoreCounter.UpdateCounter(sectionBonus, false, false);
                ScoreCounter.ShowBonusNotification("Distance Bonus!", MessagePosition.Custom, -50f);
            }
            collision.gameObject.SetActive(false);
        }
    }
}
