/*
 * Drops power-up pickups from just above the top of the screen, at a random x between a quarter
 * and three quarters of the screen width. Initialize computes that band and starts the first
 * countdown. Update then counts time while the game runs and spawns a pickup each time a random
 * wait runs out. Each pickup gets this spawner's power-up system so it can activate it when
 * caught.
 */
using UnityEngine;

public class BouncePowerUpSpawner : MonoBehaviour
{
	/// <summary>
	/// Both bounds are read from BounceValues once, when the class is first used; a duration of 10
	/// gives waits between 10 and 15 seconds.
	/// </summary>
	static float timeUntilMin = BounceValues.powerUpDuration;
	static float timeUntilMax = BounceValues.powerUpDuration * 1.5f;

	static float powerUpPosY;
	static float powerUpPosXMin;
	static float powerUpPosXMax;

	public BouncePowerUpSystem powerUpSystem;

	private float timer;
	private float timeUntilNextPowerUp;

	public void Initialize()
	{
		// PowerUpPosY.
		Vector3 powerUpPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * 0.25f, Screen.height * 1.1f, Camera.main.nearClipPlane));
		powerUpPosY = powerUpPos.y;
		powerUpPosXMin = powerUpPos.x;

		// PowerUpPosX.
		powerUpPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * 0.75f, Screen.height * 1.1f, Camera.main.nearClipPlane));
		powerUpPosXMax = powerUpPos.x;

		SetTimer();
	}

	void Update()
	{
		if(MiniGameController.Current.GameIsRunning() == true)
		{
			// Before Initialize this wait is still 0, so no pickup spawns until Initialize has set
			// a real wait.
			if(timeUntilNextPowerUp != 0)
			{
				timer += Time.deltaTime;

				if(timer >= timeUntilNextPowerUp)
				{
					Spawn();
					SetTimer();
				}
			}
		}
	}

	void Spawn()
	{
		// Spawn ing.
		GameObject powerUp = (GameObject)Instantiate(Resources.Load("Bounce/PowerUp"));
		// z of -1 is used for every pickup, whatever the band's own depth.
		powerUp.transform.position = new Vector3(Random.Range(powerUpPosXMin, powerUpPosXMax), powerUpPosY, -1);
		powerUp.GetComponent<BouncePowerUp>().powerUpSystem = powerUpSystem;
	}

	/// <summary>
	/// Restarts the count from zero, so the next wait is measured from the moment of the last
	/// spawn.
	/// </summary>
	void SetTimer()
	{
		timer = 0;
		timeUntilNextPowerUp = Random.Range(timeUntilMin, timeUntilMax);
	}
}
