/*
 * Starts the eel minigame by running the base start, then starting the countdown for gameDuration
 * and setting the eel moving.
 */
using UnityEngine;

public class ElectricEelGameController : MiniGameController
{
    protected override void Awake()
    {
        base.Awake();
    }

    public override void StartGame()
    {
        base.StartGame();
        TimeBar.StartCountDown(gameDuration);
        ElectricEel.Instance.StartMoving();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
