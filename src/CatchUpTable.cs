/*
 * Detects topping squirts that land on the table instead of a hotdog, and penalises them. Each
 * frame of a running game it asks the collision listener whether each topping is hitting the
 * table. When a spill starts, it shows a message, starts a draining score ticker, plays spill
 * particles and upsets the chef; when the spill ends, it stops the ticker and the particles. It
 * also records the time of the latest spill, so wagons can ask through PlayerHasSpilledSinceTime
 * whether a spill happened while they were on screen. Any running tickers are stopped when the
 * timer runs out.
 */
using UnityEngine;

public class CatchUpTable : MonoBehaviour
{
    public ParticleSystem[] spillParticles;
    private ToppingParticleCollisionListener particleCollisionListener;
    private Collider2D mCollider;
    /// <summary>
    /// One flag per topping, true while that topping is spilling; two toppings are tracked here.
    /// </summary>
    private bool[] spillMap;
    /// <summary>
    /// Stays -1 until the first spill, so PlayerHasSpilledSinceTime returns false for any time of 0
    /// or later.
    /// </summary>
    private float lastSpillTime = -1.0f;
    private EndlessScoreTicker[] scoreTickers;

    // Singleton
    private static CatchUpTable instance = null;

    void Awake()
    {
        instance = this;
        particleCollisionListener = GetComponent<ToppingParticleCollisionListener>();
        mCollider = GetComponent<Collider2D>();
        spillMap = new bool[2];
        scoreTickers = new EndlessScoreTicker[2];
    }

    void Start ()
    {
        TimeBar.timeoutEvent += OnGameEndedEventHandler;
    }

    public static float GetTimeOfLastSpill()
    {
        if (instance != null)
            return instance.lastSpillTime;
        else return -1.0f;
    }

    public static bool PlayerHasSpilledSinceTime(float time)
    {
        if (instance != null)
            return instance.lastSpillTime > time;

        return false;
    }
    
    void Update ()
    {
        if (MiniGameController.Current.GameIsRunning())
        {
            for(int toppingIndex = 0; toppingIndex < spillMap.Length; toppingIndex++)
            {
                bool particleCollision = particleCollisionListener.IsCollidingWithTopping((HotdogToppings)toppingIndex);
                // Updated on every frame of contact, so it holds the last frame of the latest
                // spill rather than the moment it started.
                lastSpillTime = particleCollision ? Time.time : lastSpillTime;
                // Edge detection: startSpill is true only on the first frame of contact, and
                // stopSpill only on the first frame after contact ends.
                bool startSpill = !spillMap[toppingIndex] && particleCollision;
                bool stopSpill = spillMap[toppingIndex] && !particleCollision;

                if (startSpill)
                {
                    Vector3 hitPoint;
                    // A spill is registered only when the ray from that topping's bottle tip hits
                    // this table's collider; otherwise spillMap stays false and the check repeats
                    // next frame.
                    if (OctoChef.GetToppingSquirtPoint((HotdogToppings)toppingIndex, mCollider, out hitPoint))
                    {
                        ScoreCounter.ShowMessageAtPosition(hitPoint + (Vector3.up * 0.5f), "Sloppy!", true, false, ScoreTextSize.Medium);
                        // The -50 ticker ignores the multiplier and keeps counting until the spill
                        // stops or the timer ends.
                        scoreTickers[toppingIndex] = EndlessScoreTicker.Create(-50, MultiplierHandling.Ignore, hitPoint);
                        PlayToppingSpillParticles(true, (HotdogToppings)toppingIndex);

                        OctoChef.BeDisgruntled();
                        spillMap[toppingIndex] = true;
                    }
                }
                else if (stopSpill)
                {
                    if (scoreTickers[toppingIndex] != null)
                    {
                        scoreTickers[toppingIndex].StopCounting(true);
                        scoreTickers[toppingIndex] = null;
                    }
                        
                    spillMap[toppingIndex] = false;
                    PlayToppingSpillParticles(false, (HotdogToppings)toppingIndex);
                }
            }
        }
    }

    void PlayToppingSpillParticles(bool play, HotdogToppings topping)
    {
        if(play)
        {
            spillParticles[(int)topping].Play();
        }
        else 
        {
            spillParticles[(int)topping].Stop();
        }
    }

    public void OnGameEndedEventHandler()
    {
        Debug.Log("Game Ended!");
        // Stops tickers still running at timeout, so spill penalties stop counting once the round
        // is over.
        for (int toppingIndex = 0; toppingIndex < scoreTickers.Length; toppingIndex++)
        {
            if (scoreTickers[toppingIndex] != null)
            {
                scoreTickers[toppingIndex].StopCounting(true);
                scoreTickers[toppingIndex] = null;
            }
        }
    }

    void OnDestroy()
    {
        instance = null;
        // Unsubscribing keeps the static timeout event from calling into a destroyed table.
        TimeBar.timeoutEvent -= OnGameEndedEventHandler;
    }
}
