/*
 * Adds to the shared minigame start and end steps: starting runs the countdown bar, background
 * loop and spawner, and ending stops the loop.
 */
using UnityEngine;

public class IceScraperGameController : MiniGameController
{
    public IceBlockSpawner spawner;

    protected override void Awake()
    {
        base.Awake();
    }


    public override void StartGame()
    {
        base.StartGame();
        TimeBar.StartCountDown(gameDuration);

        IceScraperAudioManager.PlayBackgroundLoop();

        // StartSpawner initializes only once, so a repeat start does not reset the tower.
        spawner.StartSpawner();
    }

    public override void EndGame(bool earlyExit = false)
    {
        base.EndGame(earlyExit);

        IceScraperAudioManager.StopBackgroundLoop();
    }
}
