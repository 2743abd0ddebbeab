/*
 * Drives one hotdog along the conveyor. It moves right at the controller's speed, turns topping
 * squirts into line strings, and judges itself against its order as it passes fixed x positions.
 * While a topping is squirted onto it, each hit point is added to that topping's current string
 * and a score ticker runs: positive for an ordered topping, negative otherwise. A string is closed
 * when its squirt stops. At x 3 the hotdog is judged and the result sent to
 * CatchUpGameController.OnFinishedHotdog, at x 4 the next wagon is spawned, and at x 5 the wagon
 * returns to the pool; Create sets it up once, and Activate and Deactivate recycle it.
 */
using System.Collections.Generic;
using UnityEngine;

public class HotdogWagon : MonoBehaviour, IPoolable
{
    public Transform perfectToppingStringStart;
    public Transform perfectToppingStringEnd;

    private ToppingParticleCollisionListener particleCollisionListener;
    private HotdogOrder order;
    private Collider2D mCollider;
    private Transform mTransform;
    private Vector3 startPosition;
    /// <summary>
    /// The string being drawn for each topping, or null when that topping is not being squirted on.
    /// </summary>
    private ToppingString[] currentToppingStrings;
    /// <summary>
    /// Total length of closed strings per topping; Activate resets it.
    /// </summary>
    private float[] toppingStringLengths;
    private HotdogToppings[] toppings;
    /// <summary>
    /// All closed strings, kept as children until Deactivate destroys them; scoring looks only at
    /// these.
    /// </summary>
    private List<ToppingString> completedToppingStrings;
    private bool hasScoredHotdog;
    private bool hasSpawnedNewHotDog;
    /// <summary>
    /// 0 until the wagon first reaches x -4; the time recorded then bounds the spill check for a
    /// perfect score.
    /// </summary>
    private float timeOfEntry;
	private EndlessScoreTicker[] scoreTickers;

    /// <summary>
    /// Small per-topping height and depth offsets so lines of different toppings are drawn apart.
    /// </summary>
    private Vector3 ketchupExtraOffset = new Vector3(0.0f, 0.05f, 0.0f);
    private Vector3 mustardExtraOffset = new Vector3(0.0f, 0.10f, -0.05f);
    private Vector3 spiceExtraOffset = new Vector3(0.0f, 0.025f, -0.10f);

    public static HotdogWagon Create()
    {
        GameObject hotdog = Instantiate(Resources.Load("CatchUp/HotDogWagon")) as GameObject;
        HotdogWagon hotdogWagon = hotdog.GetComponent<HotdogWagon>();
        hotdogWagon.Init();

        return hotdogWagon;
    }

    private void Init()
    {
        mTransform = transform;
		// The spawn position is remembered so Activate can put a pooled wagon back at the start.
		startPosition = mTransform.position;
        mCollider = GetComponentInChildren<Collider2D>();
        particleCollisionListener = GetComponentInChildren<ToppingParticleCollisionListener>();
        toppings = (HotdogToppings[])System.Enum.GetValues(typeof(HotdogToppings));
        toppingStringLengths = new float[2];
        currentToppingStrings = new ToppingString[2];
        scoreTickers = new EndlessScoreTicker[2];
        completedToppingStrings = new List<ToppingString>();

        // A fresh wagon has no ticket yet, so each wagon creates one ticket and reuses it
        // afterwards.
        if (order == null)
            order = HotdogOrder.Create();

        order.Reset();
        Delay();
    }

    void OnEnable()
    {
        TimeBar.timeoutEvent += HandleTimeOutEvent;
    }

    void OnDisable()
    {
        TimeBar.timeoutEvent -= HandleTimeOutEvent;
    }

    private void Delay()
    {
        // Disabling the component stops Update, so the wagon holds still until the callback
        // re-enables it after GetHotDogDelay seconds; that delay shrinks as the speed level rises.
        enabled = false;
        this.WaitAndThen(CatchUpGameController.GetHotDogDelay(),
            ()  =>  { enabled = true; });
    }

    public void HandleTimeOutEvent()
    {
        // Stops every running topping ticker. It also runs when the hotdog is judged, so squirts
        // stop scoring from then on.
        for (int toppingIndex = 0; toppingIndex < scoreTickers.Length; toppingIndex++)
        {
            if (scoreTickers[toppingIndex] != null)
            {
                scoreTickers[toppingIndex].StopCounting(true);
                scoreTickers[toppingIndex] = null;
            }
        }
    }

    void Update()
    {
        if (MiniGameController.Current.GameIsRunning())
        {
            mTransform.Translate(Vector3.right * CatchUpGameController.GetHotdogSpeed() * Time.deltaTime);
            float xPosition = mTransform.position.x;

            // The branches are checked in order and only one runs per frame; the entry time is
            // taken on the first frame at or past x -4.
            if (xPosition >= -4.0f && timeOfEntry == 0.0f)
            {
                timeOfEntry = Time.time;
            }
            else if (xPosition >= 3.0f && !hasScoredHotdog)
            {
                // At x 3 the hotdog is judged once: tickers stop, open strings are closed and
                // scored, and the ticket slides away.
                hasScoredHotdog = true;
                HandleTimeOutEvent();
                EvaluateHotDog();
                order.MoveOut();
            }
            else if (xPosition >= 4.0f && !hasSpawnedNewHotDog)
            {
                hasSpawnedNewHotDog = true;
                CatchUpGameController.SpawnNewHotDogWagon();
            }
            else if (mTransform.position.x >= 5.0f)
            {
                // Past x 5, the wagon is handed back to the controller's pool.
                CatchUpGameController.ReturnToPool(this);
            }

            // After judging, squirts no longer draw on or score this hotdog.
            if (!hasScoredHotdog)
            {
                CheckForToppingSquirts();
                CheckForCompletedToppingStrings();
            }
        }
    }

    private void CheckForToppingSquirts()
    {
		if (MiniGameController.Current.GameIsRunning())
		{
			Vector3 hitPoint;
			
			for (int toppingIndex = 0; toppingIndex < toppings.Length; toppingIndex++)
			{
				if (IsBeingSquirtedWith(toppings[toppingIndex]))
				{
                    // A point is added only where the bottle's downward ray hits this wagon's
                    // collider, not wherever particles touch it.
                    if (OctoChef.GetToppingSquirtPoint((HotdogToppings)toppingIndex, mCollider, out hitPoint))
                    {
                        ToppingString toppingString = GetToppingString(toppings[toppingIndex]);
                        Vector3 workingPosition = mTransform.position;
                        workingPosition.z = 0;
                        // The point is made relative to the wagon, with z flattened, because
                        // strings are its children and move with it. For example, a wagon at (1,
                        // -2, 0) and a hit at (1.5, -1.8) give (0.5, 0.2, 0).
                        Vector3 toppingStringPoint = hitPoint - workingPosition;
                        toppingString.AddPoint(toppingStringPoint + GetToppingExtraOffset(toppings[toppingIndex]));
                        order.CheckTopping(toppings[toppingIndex]);
                        // One ticker per topping per continuous squirt: it is created on the first
                        // hit and stopped in the else branch once the squirt leaves the wagon.
                        if (scoreTickers[toppingIndex] == null)
                        {
                            if (order.HasOrderedTopping((HotdogToppings)toppingIndex))
                                scoreTickers[toppingIndex] = EndlessScoreTicker.Create(10, MultiplierHandling.UseMultiplierActiveAtCreation, hitPoint + (Vector3.up * 0.25f));
                            else
                            {
                                // A wrong topping starts a -10 ticker and the chef's concerned
                                // reaction, once per squirt start.
                                scoreTickers[toppingIndex] = EndlessScoreTicker.Create(-10, MultiplierHandling.UseMultiplierActiveAtCreation, hitPoint + (Vector3.up * 0.25f));
                                OctoChef.BeConcerned();
                            }
                        }
                    }
                }
                else if (scoreTickers[toppingIndex] != null)
                {
                    scoreTickers[toppingIndex].StopCounting(true);
                    scoreTickers[toppingIndex] = null;
                }
			}
		}
    }

    private void CheckForCompletedToppingStrings()
    {
        for (int toppingIndex = 0; toppingIndex < toppings.Length; toppingIndex++)
        {
            // A string closes as soon as its topping stops colliding, so the next press starts a
            // new string.
            if (currentToppingStrings[toppingIndex] != null && !IsBeingSquirtedWith(toppings[toppingIndex]))
            {
                toppingStringLengths[toppingIndex] += currentToppingStrings[toppingIndex].GetLength();
                completedToppingStrings.Add(currentToppingStrings[toppingIndex]);
                currentToppingStrings[toppingIndex] = null;
            }
        }
    }

    public bool IsBeingSquirtedWith(HotdogToppings topping)
    {
        return particleCollisionListener.IsCollidingWithTopping(topping);
    }

    private ToppingString GetToppingString(HotdogToppings topping)
    {
        int toppingIndex = (int)topping;

        if (currentToppingStrings[toppingIndex] == null)
            currentToppingStrings[toppingIndex] = ToppingString.Create(this, topping);

        return currentToppingStrings[toppingIndex];
    }

    private Vector3 GetToppingExtraOffset(HotdogToppings topping)
    {
        if (topping == HotdogToppings.Ketchup)
            return ketchupExtraOffset;
        else if (topping == HotdogToppings.Mustard)
            return mustardExtraOffset;
        else return spiceExtraOffset;
    }

    public void Activate()
    {
        // A pooled wagon starts fresh, with cleared flags and entry time, its start position and a
        // new order, then waits the same start delay as a new wagon.
        toppingStringLengths = new float[2];
        hasScoredHotdog = false;
        hasSpawnedNewHotDog = false;
        timeOfEntry = 0.0f;
        gameObject.SetActive(true);
        mTransform.position = startPosition;
        order.Reset();
        Delay();
    }

    public void Deactivate()
    {
        if (completedToppingStrings.Count > 0)
        {
            // Every closed string is destroyed and the list cleared, so the wagon's next run
            // starts with no strings.
            for (int completedStringIndex = completedToppingStrings.Count - 1; completedStringIndex >= 0; completedStringIndex--)
            {
                Destroy(completedToppingStrings[completedStringIndex].gameObject);
            }
            completedToppingStrings.Clear();
        }

        gameObject.SetActive(false);
    }

    private void EvaluateHotDog()
    {
        // complete all toppingStrings
        CompleteAllToppingStrings();
        if (MiniGameController.Current.GameIsRunning())
        {
            bool success = false;
            // Perfect can only hold if no table spill has happened since this wagon reached x -4.
            bool perfect = !CatchUpTable.PlayerHasSpilledSinceTime(timeOfEntry);

            // Each topping's applied state must match the order, and a mismatch breaks out with
            // success false. For example, an order of ketchup only with ketchup and mustard
            // applied: ketchup matches, mustard does not, so both success and perfect end false.
            for (int toppingIndex = 0; toppingIndex < 2; toppingIndex++)
            {
                HotdogToppings topping = (HotdogToppings)toppingIndex;
                bool ordered = order.HasOrderedTopping(topping);
                bool applied = HasTopping(topping);
                success = ordered == applied;

                if (success)
                {
                    // An ordered topping keeps perfect only if one of its closed strings passes
                    // ToppingStringStretchesOverPoints for the two marker positions; extra strings
                    // of that topping do no harm.
                    if (ordered && !HasPerfectStringOfTopping(topping))
                    {
                        perfect = false;
                    }
                }
                else
                {
                    perfect = false;
                    break;
                }
            }

            CatchUpGameController.OnFinishedHotdog(success, perfect);

            // A perfect hotdog also adds 100 to the score and shows a large message near the
            // bottom of the screen.
            if(perfect)
            {
                Vector3 position = new Vector3(0.0f, -2.6f, 0.0f);
                ScoreCounter.UpdateCounter(100, true);
                ScoreCounter.ShowMessageAndScoreAtPosition(position, "Perfect!", false, ScoreTextSize.ExtraLarge);
            }
        }
    }

    private void CompleteAllToppingStrings()
    {
        for (int toppingIndex = 0; toppingIndex < toppings.Length; toppingIndex++)
        {
            if (currentToppingStrings[toppingIndex] != null)
            {
                toppingStringLengths[toppingIndex] += currentToppingStrings[toppingIndex].GetLength();
                completedToppingStrings.Add(currentToppingStrings[toppingIndex]);
                currentToppingStrings[toppingIndex] = null;
            }
        }
    }

    private bool HasPerfectStringOfTopping(HotdogToppings topping)
    {
        for (int completedStringIndex = 0; completedStringIndex < completedToppingStrings.Count; completedStringIndex++)
        {
            if ((completedToppingStrings[completedStringIndex].toppingType == topping) && 
                (completedToppingStrings[completedStringIndex].ToppingStringStretchesOverPoints(perfectToppingStringStart.localPosition, perfectToppingStringEnd.localPosition)))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Any closed string of the topping counts as applied, however short; every string holds at
    /// least its first point.
    /// </summary>
    private bool HasTopping(HotdogToppings topping)
    {
        for (int completedStringIndex = 0; completedStringIndex < completedToppingStrings.Count; completedStringIndex++)
        {
            if (completedToppingStrings[completedStringIndex].toppingType == topping)
            {
                return true;
            }
        }
        return false;
    }

    private float GetSpeed()
    {
        ScoreMultiplier scoreMultiplier = ScoreCounter.GetMultiplier();
        // Maps the multiplier to a speed factor: x1 gives 1.0, x2 gives 1.5, and x3 gives 2.0.
        switch (scoreMultiplier)
        {
            case ScoreMultiplier.x2:
                return 1.5f;
            case ScoreMultiplier.x3:
                return 2.0f;
            case ScoreMultiplier.x1:
            default:
                return 1.0f;
        }
    }

    void OnDestroy()
    {
        // Removing a handler that is not subscribed leaves a C# event unchanged, so this is
        // harmless after OnDisable.
        TimeBar.timeoutEvent -= HandleTimeOutEvent;
    }
}
