/*
 * Keeps a line of frogs at fixed positions, with slot 0 as the catapult; each step moves every
 * frog one slot forward, pausing 0.25 s after each jump, and then spawns a new frog in the last
 * slot. The static instance lets other code call StepQueue, and the Q key also steps it.
 */
using UnityEngine;
using System.Collections;

public class FrogQueue : MonoBehaviour {
	static FrogQueue instance = null;


	public Transform[] positions;
	FrogProjectile[] frogs;
	public OutOfSceneTrigger outOfSceneTrigger;

	void Awake()
	{
		instance = this;

		frogs = new FrogProjectile[positions.Length];
	}

	void Start () {
		FillQueue();
		StepQueue();
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Q))
		{
			StepQueue();
		}
	}

	void FillQueue()
	{
		// Slot 0 is left empty, so the first step in Start moves a frog into it and loads the
		// catapult.
		for(int i = 1; i < frogs.Length; i++)
		{
			if(frogs[i] == null)
			{
				AddNewFrogToQueue (i);
			}
		}
	}

	public static void StepQueue()
	{
		if(instance != null)
		{
            instance.StartCoroutine(instance.StepQueueForwardRoutine());
		}
	}

	IEnumerator StepQueueForwardRoutine()
	{
		for(int i = 0; i < frogs.Length; i++)
		{
			if(i+1 < frogs.Length && frogs[i+1] != null)
			{
				frogs[i] = frogs[i+1];
				frogs[i+1] = null;

				frogs[i].JumpToPoint(positions[i], i == 0);
                yield return new WaitForSeconds(0.25f);
			}
		}

		AddNewFrogToQueue(frogs.Length-1);

	}

	void AddNewFrogToQueue(int index)
	{
		frogs[index] = FrogProjectile.Create();
		frogs[index].PositionAtPoint(positions[index]);
	}

	void OnDestroy()
	{
		instance = null;
	}
}
