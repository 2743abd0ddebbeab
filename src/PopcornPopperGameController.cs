using UnityEngine;

/// <summary>
/// Runs the popcorn round: a bag slides in and seeds are poured into it; once its last seed has
/// popped the bag moves out and the next one comes in, for as long as the time lasts.
/// </summary>
public class PopcornPopperGameController : MiniGameController
{
    public static PopcornPopperGameController Instance = null;

    public int nrofSeedsPerBag = 10;
    /// <summary>
    /// The bag in play; kernels of any other bag are no longer checked for spills.
    /// </summary>
    public PopcornContainer popcornContainer;

    public delegate void OnLastSeedPopped();
    public event OnLastSeedPopped lastSeedPoppedEvent;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    public override void StartGame()
    {
        base.StartGame();
        TimeBar.StartCountDown(gameDuration);
        BringInNextBag();
    }

    /// <summary>
    /// The monkey shows and the seeds are poured in once the bag has slid into place.
    /// </summary>
    private void BringInNextBag()
    {
        popcornContainer = PopcornContainer.Create();
        popcornContainer.MoveIn(() =>
        {
            popcornContainer.ShowMonkey();
            popcornContainer.SpawnPopcorn(nrofSeedsPerBag);
        });
    }

    /// <summary>
    /// Called by the bag when its last seed is gone: taps are locked, and while the round runs the
    /// bag moves out a moment later, when its last kernel has landed, and the next one comes in.
    /// </summary>
    public void OnDestroyedLastSeed()
    {
        if (lastSeedPoppedEvent != null)
        {
            lastSeedPoppedEvent();
        }

        PopcornContainer fullContainer = popcornContainer;
        this.WaitAndThen(1f, () =>
        {
            if (GameIsRunning())
            {
                fullContainer.MoveOut(() =>
                {
                    Destroy(fullContainer.gameObject);
                    BringInNextBag();
                });
            }
        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }
}
