/*
 * Grants power-ups when a pickup is caught: ActivatePowerUp chooses one, StartPowerUp applies it
 * with a sound and message, and Update ends it when the shared timer runs out. activePowerUp
 * records only BigTrampoline, so EndPowerUp only has a trampoline to shrink back. Each activation
 * restarts the timer at BounceValues.powerUpDuration, whichever power-up was chosen.
 */
using UnityEngine;

public class BouncePowerUpSystem : MonoBehaviour
{
	static Vector3 powerUpTextPosition = new Vector3(0, 0, 0);

	public enum PowerUp{BigTrampoline, Barricade, None};
	public Barricade barricade;
	public GameObject trampoline;

	PowerUp activePowerUp = PowerUp.None;

	bool powerUpOn;
	float powerUpTimer;
	Vector3[] ballonPositions;

	void Update()
	{
		if(powerUpOn == true)
		{
			powerUpTimer -= Time.deltaTime;

			if(powerUpTimer <= 0)
			{
				EndPowerUp(activePowerUp);
				powerUpOn = false;
			}
		}
	}

	void StartPowerUp(PowerUp powerUp)
	{
		BounceAudioManager.PlayPowerUpSound();

		switch(powerUp)
		{
			case PowerUp.Barricade:
				barricade.mAnimator.SetTrigger("Show");
				barricade.Activate();
				ScoreCounter.ShowMessageAtPosition(powerUpTextPosition, "Safety Net!", false, true, ScoreTextSize.Medium);
				break;

			case PowerUp.BigTrampoline:
				// Only the width grows, to 1.25; height and depth keep their current scale.
				trampoline.transform.localScale = new Vector3(1.25f, trampoline.transform.localScale.y, trampoline.transform.localScale.z);
				ScoreCounter.ShowMessageAtPosition(powerUpTextPosition, "Big Trampoline!", false, true, ScoreTextSize.Medium);
				break;
		}
	}

	void EndPowerUp(PowerUp powerUp)
	{
		switch(powerUp)
		{
			case PowerUp.BigTrampoline:
				// Width goes back to 1 rather than to a stored value, so any other x scale set
				// before the power-up is not restored.
				trampoline.transform.localScale = new Vector3(1, trampoline.transform.localScale.y, trampoline.transform.localScale.z);
				activePowerUp = PowerUp.None;
				break;
		}
	}

	public void ActivatePowerUp()
	{
		PowerUp powerUp;
		// While the safety net is up, a second catch always gives the bigger trampoline.
		if(barricade.isActive == true)
		{
			powerUp = PowerUp.BigTrampoline;
		}
		else
		{
			// With three names the upper bound is 2, and the int overload of Random.Range excludes
			// it, so the result is 0 or 1: BigTrampoline or Barricade, never None.
			powerUp = (PowerUp)Random.Range(0, System.Enum.GetNames(typeof(PowerUp)).Length - 1);
		}

		if(powerUp == PowerUp.BigTrampoline)
		{
			if(activePowerUp != PowerUp.None)
			{
				// A running trampoline power-up is ended first, so its scale resets before the new
				// one is applied.
				EndPowerUp(activePowerUp);
			}

			activePowerUp = powerUp;
		}

		StartPowerUp(powerUp);
			
		powerUpOn = true;
		powerUpTimer = BounceValues.powerUpDuration;
	}
}
