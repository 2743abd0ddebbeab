/*
 * Places targets at a random side and height of the screen, the first one targetWaitAtStart
 * seconds after Initialize. Spawn builds one target, and each target calls Spawn again when it is
 * removed.
 */
using UnityEngine;

public class TargetSpawner : MonoBehaviour
{
	public void Initialize()
	{
		Invoke("Spawn", BounceValues.targetWaitAtStart);
	}

	public void Spawn()
	{
		if(MiniGameController.Current.GameIsRunning() == true)
		{
			// Spawn.
			GameObject target = (GameObject)Instantiate(Resources.Load("Bounce/Target"));
			target.GetComponent<Target>().spawner = this;

			// Height is between 30 and 60 percent of the screen, turned into world y below.
			float heightPercentage = Random.Range(0.3f, 0.6f);
			Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height * heightPercentage, Camera.main.nearClipPlane));

			Vector3 newPos;
			// Random.Range(0, 2) gives 0 or 1, so each side is equally likely.
			if(Random.Range(0,2) == 0)
			{
				newPos = new Vector3(2.53f, pos.y, 0);
			}
			else
			{
				newPos = new Vector3(-2.53f, pos.y, 0);
				Vector3 scale =  target.transform.localScale;
				// Targets on the left are mirrored so they face into the ring.
				scale.x = -1;
				target.transform.localScale = scale;
			}

			target.transform.position = newPos;
		}
	}
}
