/*
 * Starts the bounce round's countdown and its three spawners. For as long as it exists, it makes
 * 2D physics objects on layer 8 ignore each other.
 */
using UnityEngine;

public class BounceGameController : MiniGameController {
	public ElephantSpawner elephantSpawner;
	public BouncePowerUpSpawner powerUpSpawner;
	public TargetSpawner targetSpawner;
	private bool layerState;
	
	protected override void Awake() {
		base.Awake ();
		// The previous setting is saved before the override so OnDestroy can put it back.
		layerState = Physics2D.GetIgnoreLayerCollision (8, 8);
		Physics2D.IgnoreLayerCollision (8, 8, true);
	}

	public override void StartGame() {
		base.StartGame ();
		TimeBar.StartCountDown (gameDuration);
		elephantSpawner.Initialize ();
		powerUpSpawner.Initialize ();
		targetSpawner.Initialize ();
	}
	
	protected override void OnDestroy() {
		base.OnDestroy ();
		Physics2D.IgnoreLayerCollision (8, 8, layerState);
		elephantSpawner.Terminate ();
	}
}
