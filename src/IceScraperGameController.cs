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

        // StartSpawner only initializes once, so calling StartGame again does not reset the tower.
        spawner.StartSpawner();
    }

    public override void EndGame(bool earlyExit = false)
    {
        // Always passes false, so an early exit is ended like a normal game end.
        base.EndGame(false);

        IceScraperAudioManager.StopBackgroundLoop();
    }
}
