/*
 * Runs the hotdog mini-game. It resets its speed and streak state, starts the timer and spawns the
 * first wagon, then lets wagons and other scripts reach the single live instance through static
 * methods. Wagons report each finished hotdog to OnFinishedHotdog, which moves a speed level up or
 * down; GetHotdogSpeed and GetHotDogDelay turn that level into wagon movement speed and start
 * delay. Wagons are recycled through a pool: SpawnNewHotDogWagon takes one from the pool or
 * creates one, and ReturnToPool puts it back. Most static methods do nothing, or return a default,
 * when no instance is set.
 */
using UnityEngine;

public class CatchUpGameController : MiniGameController
{
    public GameObject[] toppingParticles;
    public Animator thumbAnimator;
    private ObjectPool hotdogPool;
    /// <summary>
    /// Count of perfect hotdogs in a row; any non-perfect hotdog sets it back to zero.
    /// </summary>
    private int successStreak = 0;
    /// <summary>
    /// Speed level, kept within 0 to 10 by UpdateSausageSpeed and LowerSausageSpeedByHalf.
    /// </summary>
    private int sausageSpeed = 0;
    /// <summary>
    /// Flips on each successful hotdog, so the speed level rises only on every second success.
    /// </summary>
    private bool increaseSausageSpeed = false;

    private const string thumbsUpTrigger = "greenLight";
    private const string thumbsDownTrigger = "redLight";

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, and every static method goes through it, so the last
    /// controller to wake is the one the game talks to.
    /// </summary>
    private static CatchUpGameController instance = null;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
        hotdogPool = new ObjectPool();
    }

    protected override void Start()
    {
        base.Start();
    }

    public override void  StartGame()
    {
        // State is cleared before the round starts, so the first wagon starts at speed level 0
        // with no pending speed step.
        successStreak = 0;
        sausageSpeed = 0;
        increaseSausageSpeed = false;
        ScoreCounter.SetMultiplier(ScoreMultiplier.x1);
        base.StartGame();
        // Lets the player hold more than one topping button at once while a round runs.
        Input.multiTouchEnabled = true;
        HotdogOrder.ResetOrderNumberCount();
        TimeBar.StartCountDown(gameDuration);
        // Spawning is skipped whenever GameIsRunning is false, so the first wagon is requested
        // last, after the round has been started.
        SpawnNewHotDogWagon();
    }

    public override void EndGame(bool earlyExit = false)
    {
        base.EndGame(earlyExit);
        Input.multiTouchEnabled = false;
    }

    public static GameObject[] GetToppingParticles()
    {
        return instance.toppingParticles;
    }

    public static float GetHotdogSpeed()
    {
        if (instance == null)
            return 1.0f;

        // Each level adds 25%: level 0 gives 1.0, level 4 gives 2.0, and level 10 gives 3.5.
        return 1.0f + (instance.sausageSpeed * 0.25f);
    }

    public static float GetHotDogDelay()
    {
        if (instance != null)
            return 0.75f - (instance.sausageSpeed * 0.05f);

        return 0.0f;
    }

    public static void SpawnNewHotDogWagon()
    {
        if (instance != null && instance.GameIsRunning())
        {
            // A new wagon is created only when the pool has none to hand out.
            if (instance.hotdogPool.IsEmpty)
                HotdogWagon.Create();
            else instance.hotdogPool.GetObjectFromPool();
        }
    }

	public static void ReturnToPool(HotdogWagon hotdogWagon)
	{
		if (instance != null)
			instance.hotdogPool.AddObjectToPool(hotdogWagon);
	}

    public static void OnFinishedHotdog(bool success, bool perfect)
    {
        if (instance != null && instance.GameIsRunning())
        {
            if (success)
            {
                // The first success only arms the flag and the second one raises the level. For
                // example, at level 3, four successes in a row give levels 3, 4, 4 and 5.
                if (instance.increaseSausageSpeed)
                    UpdateSausageSpeed(1);

                instance.increaseSausageSpeed = !instance.increaseSausageSpeed;
            }
            // if the order wasn't correctly filled, then the sausage speedup gets reset
            else
            {
                // A failed order drops the level by two, clamped at 0, and restarts the
                // two-success count.
                UpdateSausageSpeed(-2);
                instance.increaseSausageSpeed = false;
            }

            // Only a perfect hotdog grows the multiplier and the streak; any other result, even a
            // success, puts the multiplier back to x1.
            if (perfect)
            {
                OctoChef.BeHappy();
                ScoreCounter.IncreaseMultiplier(true, MessagePosition.High);
                instance.successStreak++;
            }
            else
            {
                instance.successStreak = 0;
                ScoreCounter.SetMultiplier(ScoreMultiplier.x1);
            }
        }
    }

    public static void UpdateSausageSpeed(int speedModifier)
    {
        if (instance != null)
        {
            instance.sausageSpeed += speedModifier;
            instance.sausageSpeed = Mathf.Clamp(instance.sausageSpeed, 0, 10);
        }
    }

    public static void LowerSausageSpeedByHalf()
    {
        if (instance != null)
        {
            // Integer division rounds down, so level 5 becomes 2 and level 1 becomes 0.
            instance.sausageSpeed /= 2;
            instance.sausageSpeed = Mathf.Clamp(instance.sausageSpeed, 0, 10);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Clearing the instance makes the static methods fall back to their null defaults once
        // this controller is gone.
        instance = null;
    }
}
