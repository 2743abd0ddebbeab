/*
 * Starts the basketball round, then starts the time bar countdown with gameDuration.
 */
using UnityEngine;

public class BasketBallGameController : MiniGameController {

	public override void StartGame() {
		base.StartGame ();
		TimeBar.StartCountDown (gameDuration);
	}
}
