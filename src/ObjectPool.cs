/*
 * Last-in-first-out store of IPoolable objects. Items are deactivated going in and activated
 * coming out, and an empty pool returns null.
 */
using System;
using System.Collections.Generic;

public class ObjectPool
{
	private Stack<IPoolable> objects;

	public ObjectPool()
	{
		objects = new Stack<IPoolable>();
	}

	public bool IsEmpty
	{
		get
		{
			return objects.Count == 0;
		}
	}

	public int RemainingObjects
	{
		get
		{
			return objects.Count;
		}
	}

	public void AddObjectToPool(IPoolable poolableObject)
	{
		poolableObject.Deactivate();

		// Contains stops an object from being stacked twice, but it is deactivated again either
		// way.
		if (!objects.Contains(poolableObject))
		{
			objects.Push(poolableObject);
		}
	}

	public IPoolable GetObjectFromPool()
	{
		if (objects.Count == 0)
		{
			return null;
		}

		IPoolable poolableObject = objects.Pop();
		poolableObject.Activate();
		return poolableObject;
	}
}
