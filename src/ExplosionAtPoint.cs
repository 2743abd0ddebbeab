/*
 * Gives 2D rigidbodies near a point one outward push. Create builds a throwaway GameObject that
 * holds the settings; its Start runs Explode once and then destroys the object.
 */
using UnityEngine;

public class ExplosionAtPoint : MonoBehaviour
{
	float radius = 0;
	float force = 0;
	int layerMask = 0;
	private Transform mTransform;
	public static ExplosionAtPoint Create(Vector3 epicenter, float blastRadius, float force, int affectedLayerMask)
	{
		GameObject ge = new GameObject("Explosion");
		ExplosionAtPoint exp = ge.AddComponent<ExplosionAtPoint>();
		exp.radius = blastRadius;
		exp.force = force;
		// Takes a layer index, not a mask, and turns it into a single-bit mask: layer 8 gives 1 <<
		// 8 = 256.
		exp.layerMask = 1 << affectedLayerMask;
		exp.mTransform = ge.transform;
		exp.mTransform.position = epicenter;

		return exp;
	}
	
	void Start()
	{
		Explode();
		Destroy(gameObject);
	}
	
	public void Explode()
	{
		Collider2D[] colliders = Physics2D.OverlapCircleAll(mTransform.position, radius, layerMask);
		foreach (Collider2D hit in colliders)
		{
			Rigidbody2D rig = hit.gameObject.GetComponent<Rigidbody2D>();
			if (rig != null)
			{
				Transform otherT = hit.transform;
				// Each hit body gets the same impulse size whatever its distance. A body centred
				// exactly on the epicenter has a zero direction, so it gets no push.
				Vector3 dir = otherT.position - mTransform.position;
				rig.AddForce(dir.normalized * force, ForceMode2D.Impulse);
			}
		}
	}
	
	void OnDrawGizmos ()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere (mTransform.position, radius);
	}
}
