/*
 * Drives the googly eyes from the eater's state: while chewing they follow the finger; otherwise
 * they switch to manual, follow the finger only while the remembered hot dog is still being
 * dragged, and otherwise look at the spawner's current hot dog.
 */
using UnityEngine;

public class EaterEyes : MonoBehaviour
{

	public GooglyEyes eyes;
	public Eater eater;
	public HotDogSpawner spawner;

	public HotDog draggedHotDog;

	void Update()
	{

		if(eater.state == Eater.State.Chew)
		{
			eyes.SetEyeBehaviour(EyeBehaviour.LookAtFinger);
		}
		else
		{
            if (eyes.eyeBehaviour != EyeBehaviour.Manual)
            {
                eyes.SetEyeBehaviour(EyeBehaviour.Manual);
            }

            if (draggedHotDog != null)
            {
                if (draggedHotDog.mDragable.dragged)
                {
                    if (eyes.eyeBehaviour != EyeBehaviour.LookAtFinger)
                    {
                        eyes.SetEyeBehaviour(EyeBehaviour.LookAtFinger);
                    }

                    return;
                }
                else
                {
                    // Clearing the reference after the drag ends skips this check until
                    // draggedHotDog is assigned again.
                    draggedHotDog = null;
                }
            }

			if(spawner.currentHotDog != null)
			{
				eyes.LookAtDirection(spawner.currentHotDog.transform.position);
			}
		}
	}
}
