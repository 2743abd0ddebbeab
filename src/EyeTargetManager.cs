/*
 * Keeps named lists of Transforms for googly eyes to look at, in a singleton GameObject that is
 * created lazily with a "Default" list. Add calls create the singleton and skip duplicates; remove
 * calls do nothing before it exists. The closest-target lookup measures distance on screen in
 * viewport space, ignoring depth, and skips targets matched by the optional ignore list.
 */
using System.Collections.Generic;
using UnityEngine;

public class EyeTargetManager : MonoBehaviour
{
	const string defaultTargetListKey = "Default";

	static EyeTargetManager instance = null;

	Dictionary<string, List<Transform>> eyeTargetLists;

	static void CreateInstance ()
	{
		if (instance == null)
		{
			GameObject singleton = new GameObject("EyeTargetManager");
			instance = singleton.AddComponent<EyeTargetManager>();
			instance.eyeTargetLists = new Dictionary<string, List<Transform>>();
			instance.eyeTargetLists.Add(defaultTargetListKey, new List<Transform>());
		}
	}

	public static void AddEyeTarget (Transform target)
	{
		CreateInstance();

		if (!instance.eyeTargetLists[defaultTargetListKey].Contains(target))
		{
			instance.eyeTargetLists[defaultTargetListKey].Add(target);
		}
	}

	public static void AddEyeTargetToCustomTargetList (Transform target, string customTargetListName)
	{
		CreateInstance();

		// Custom lists are created on first use and are only emptied when the singleton is
		// destroyed.
		if (!instance.eyeTargetLists.ContainsKey(customTargetListName))
		{
			instance.eyeTargetLists.Add(customTargetListName, new List<Transform>());
		}

		if (!instance.eyeTargetLists[customTargetListName].Contains(target))
		{
			instance.eyeTargetLists[customTargetListName].Add(target);
		}
	}

	public static void RemoveEyeTarget (Transform target)
	{
		if (instance != null)
		{
			instance.eyeTargetLists[defaultTargetListKey].Remove(target);
		}
	}

	public static void RemoveEyeTargetFromCustomTargetList (Transform target, string customTargetListName)
	{
		if (instance != null && instance.eyeTargetLists.ContainsKey(customTargetListName))
		{
			instance.eyeTargetLists[customTargetListName].Remove(target);
		}
	}

	public static Transform GetClosestEyeTarget (Vector3 position, List<GooglyEyeTarget> ignoreList /* This is optional*/)
	{
		return GetClosestEyeTargetFromCustomTargetList(position, defaultTargetListKey, ignoreList);
	}

	public static Transform GetClosestEyeTargetFromCustomTargetList (Vector3 position, string targetListName, List<GooglyEyeTarget> ignoreList /* This is optional*/)
	{
		Transform closestTarget = null;

		if (instance != null && instance.eyeTargetLists.ContainsKey(targetListName))
		{
			// The starting 0 is never used as a real bound, because the null check picks the first
			// non-ignored target.
			float shortestDistance = 0f;

			Vector3 diff;

			Camera camera = Camera.main;

			List<Transform> targets = instance.eyeTargetLists[targetListName];

			for (int i = 0; i < targets.Count; i++)
			{
				if (!TargetIsInIgnoreList(targets[i], ignoreList))
				{
					// Both points go to viewport space with z zeroed, so a distant target beside
					// the position on screen counts as close; the result is null when the list is
					// missing, empty or fully ignored.
					diff = camera.WorldToViewportPoint(position) - camera.WorldToViewportPoint(targets[i].position);
					diff.z = 0f;

					if (closestTarget == null || diff.sqrMagnitude < shortestDistance)
					{
						closestTarget = targets[i];
						shortestDistance = diff.sqrMagnitude;
					}
				}
			}
		}

		return closestTarget;
	}

	static bool TargetIsInIgnoreList (Transform target, List<GooglyEyeTarget> ignoreList)
	{
		if (ignoreList != null)
		{
			for (int i = 0; i < ignoreList.Count; i++)
			{
				// Matching uses GooglyEyeTarget.Equals, which compares the transform that the
				// target cached when it was enabled.
				if (ignoreList[i].Equals(target))
				{
					return true;
				}
			}
		}

		return false;
	}

	void OnDestroy ()
	{
		// Only the registered singleton clears the lists and releases the static reference, so a
		// later Add builds a fresh instance.
		if (instance == this)
		{
			foreach (KeyValuePair<string, List<Transform>> list in instance.eyeTargetLists)
			{
				list.Value.Clear();
			}
			instance.eyeTargetLists.Clear();
			instance = null;
		}
	}
}
