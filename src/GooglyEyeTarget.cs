/*
 * Registers its transform with EyeTargetManager while enabled and removes it when disabled or
 * destroyed. The default list is used when useDefaultTargetList is set or no custom name is given;
 * otherwise the named custom list is used.
 */
using UnityEngine;

public class GooglyEyeTarget : MonoBehaviour
{
	Transform mTransform;

	[Header("Unless this is a special case, this should be true")]
	public bool useDefaultTargetList = true;

	[Header("Set this if you don't want to use the default target list")]
	public string customTargetListName = string.Empty;

	void OnEnable ()
	{
		mTransform = transform;
		AddTarget();
	}

	void OnDisable ()
	{
		RemoveTarget();
	}

	/// <summary>
	/// The ignore-list check in EyeTargetManager calls this; it compares against the transform
	/// cached in OnEnable.
	/// </summary>
	public bool Equals (Transform other)
	{
		return mTransform == other;
	}

	void AddTarget ()
	{
		if (useDefaultTargetList || customTargetListName == string.Empty)
		{
			EyeTargetManager.AddEyeTarget(mTransform);
		}
		else
		{
			EyeTargetManager.AddEyeTargetToCustomTargetList(mTransform, customTargetListName);
		}
	}

	void RemoveTarget ()
	{
		// Picks the list by the same test as AddTarget; changing the flags while enabled makes
		// removal target a different list than the one that was added to.
		if (useDefaultTargetList || customTargetListName == string.Empty)
		{
			EyeTargetManager.RemoveEyeTarget(mTransform);
		}
		else
		{
			EyeTargetManager.RemoveEyeTargetFromCustomTargetList(mTransform, customTargetListName);
		}
	}

	void OnDestroy ()
	{
		RemoveTarget();
	}
}
