/*
 * Sets the banana peel minigame to a 60-second duration. Starting the game spawns the first
 * banana, opens the gorilla's mouth and starts the time bar countdown with that duration.
 */
using UnityEngine;

public class BananaPeelGameController : MiniGameController {
    public BananaSpawner spawner;
    public Gorilla gorilla;

    protected override void Awake() {
        base.Awake();
        // Assigned after base.Awake, so it replaces any duration the base class set.
        gameDuration = 60;  
    }

    public override void StartGame() {
        base.StartGame();
        spawner.Initialize();
        gorilla.Initialize();
        TimeBar.StartCountDown(gameDuration);
    }
}
