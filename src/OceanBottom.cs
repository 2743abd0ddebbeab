/*
 * Removes objects that reach the ocean floor: the collider's root object is destroyed and a splash
 * plays, with a repeat from the root last handled skipped. One of five splash systems is chosen by
 * z, moved to the hit's x and played with a random splash sound.
 */
using UnityEngine;

public class OceanBottom : MonoBehaviour {

	public ParticleSystem[] splashes;
	GameObject lastEnteringObject;

	void OnTriggerEnter(Collider collider)
	{
		GameObject enteringObject = collider.transform.root.gameObject;
		if(enteringObject != lastEnteringObject)
		{
			lastEnteringObject = enteringObject;
			MakeSplash(collider.transform.position);

			Destroy(enteringObject);
		}
	}

	void MakeSplash(Vector3 position)
	{
		// Example: z = 1.0 picks splash 2, and z of 6.58 or more keeps the default 4.
		int index = 4;

		if(position.z < -4.5f)
		{
			index = 0;
		}
		else if(position.z < -0.46f)
		{
			index = 1;
		}
		else if(position.z < 3.38f)
		{
			index = 2;
		}
		else if(position.z < 6.58f)
		{
			index = 3;
		}

		Vector3 pos = splashes[index].transform.position;
		pos.x = position.x;
		splashes[index].transform.position = pos;

		splashes[index].Play();

		AudioCollection.PlayRandomSoundFromCollection("BigSplashes");
	}
}
