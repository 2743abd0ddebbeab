/*
 * Runs the timed frog round. Starting a game starts the countdown, sets the score multiplier to x1
 * and clears the landing streak, and each landing report then updates the streak and the
 * multiplier.
 */
using UnityEngine;

public class FrogGameController : MiniGameController
{
    private static FrogGameController instance = null;

    /// <summary>
    /// Number of landings on a platform in a row since the last miss or since the game started.
    /// </summary>
    private int consecutiveLandings;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void Start()
    {
        base.Start();
    }

    public override void StartGame()
    {
        base.StartGame();
        TimeBar.StartCountDown(gameDuration);
        ScoreCounter.SetMultiplier(ScoreMultiplier.x1, false);
        consecutiveLandings = 0;
    }

    public static void OnFrogLanded(bool landedOnPlatform)
    {
        if (instance != null)
        {
            if (landedOnPlatform)
            {
                instance.consecutiveLandings++;
                // The multiplier rises only on the third and fifth landing in a row; a miss resets
                // it to x1 and restarts the count.
                if (instance.consecutiveLandings == 3 ||
                    instance.consecutiveLandings == 5)
                {
                    ScoreCounter.IncreaseMultiplier(true, MessagePosition.Low);
                }
            }
            else 
            {
                instance.consecutiveLandings = 0;
                ScoreCounter.SetMultiplier(ScoreMultiplier.x1, false);
            }
        }
    }

    private void Update()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }
}
