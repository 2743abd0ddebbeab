/*
 * Clears objects that leave the scene by destroying the collider's root object, or, with
 * destroyOnEnter off and a pool set, by returning the first IPoolable under that root to the pool.
 */
using UnityEngine;

public class OutOfSceneTrigger : MonoBehaviour {

	ObjectPool returnPool;
	public bool destroyOnEnter = true;

	public void SetObjectPool(ObjectPool pool)
	{
		returnPool = pool;
	}

	void OnTriggerEnter(Collider collider)
	{
		if(destroyOnEnter)
		{
			Destroy(collider.transform.root.gameObject);
		} 
		else if(returnPool != null)
		{
			IPoolable poolable = collider.transform.root.GetComponentInChildren<IPoolable>();

			if(poolable != null)
			{
				returnPool.AddObjectToPool(poolable);
			}
		}
	}


	void OnDestroy()
	{
		returnPool = null;
	}
}
