/*
 * Drives a set of pupils each frame toward one world point chosen by one of three modes: the
 * pointer (a tracked touch or the mouse), the nearest registered target reported by
 * EyeTargetManager, or a transform or direction set by the caller. Update dispatches on
 * eyeBehaviour, and every mode ends in SetEyesTargetPosition, which hands the same point to each
 * pupil. The nearest-target mode re-queries at most once per cooldown, held by a flag that a
 * coroutine clears and OnDisable resets. LookAtDirection, or LookAtSpecificEyeTarget with a
 * non-null target, switches to Manual, so pointer and nearest-target tracking stop until the mode
 * is set back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public enum EyeBehaviour {
    LookAtFinger, LookAtClosestEyeTarget, Manual
}

public class GooglyEyes : MonoBehaviour {
    public EyeBehaviour eyeBehaviour;
    public GooglyEyePupil[] pupils;

    private bool isFollowingFinger;
    /// <summary>
    /// fingerId of the touch being tracked; only meaningful while isFollowingFinger is true.
    /// </summary>
    private int followFingerId;

    private Transform lookAtClosestEyeTarget;
    private Transform specificEyeTarget;

    private RectTransform rectTransform;

    [Header("Targets you don't want to look at when LookAtClosestEyeTarget behaviour is selected")]
    public List<GooglyEyeTarget> ignoredEyeTargets = new List<GooglyEyeTarget>();
    /// <summary>
    /// True when the next nearest-target update may query for a new target; the cooldown coroutine
    /// holds it false for up to one second.
    /// </summary>
    private bool isReadyToSwitchClosestEyeTarget = true;
    /// <summary>
    /// Selects which list GetClosestEyeTarget queries; customTargetListKey is read only while this
    /// is false.
    /// </summary>
    private bool useDefaultTargetList = true;
    private string customTargetListKey = string.Empty;


    void Awake() {
        rectTransform = GetComponent<RectTransform>();
    }

    public void SetEyeBehaviour(EyeBehaviour newEyeBehaviour) {
        this.eyeBehaviour = newEyeBehaviour;
    }

	/// <summary>
	/// Switches to Manual and clears any specific target, so Update does not override the
	/// direction on the next frame.
	/// </summary>
	public void LookAtDirection(Vector2 direction) {
		SetEyeBehaviour(EyeBehaviour.Manual);
		specificEyeTarget = null;
		for (int i = 0; i < pupils.Length; i++) {
			pupils [i].LookAtDirection(direction);
		}
	}

    /// <summary>
    /// A null target leaves the mode unchanged but clears the target, so in Manual the pupils then
    /// stay where they last looked.
    /// </summary>
    public void LookAtSpecificEyeTarget(Transform target) {
        if(target != null) {
            SetEyeBehaviour(EyeBehaviour.Manual);
        }
        specificEyeTarget = target;
    }

    /// <summary>
    /// A null or empty name is ignored and the previous list choice stays in place.
    /// </summary>
    public void SetCustomClosestTargetList(string customTargetListName) {
        if (!string.IsNullOrEmpty(customTargetListName)) {
            useDefaultTargetList = false;
            customTargetListKey = customTargetListName;
        }
    }

    public void SetDefaultClosestTargetList() {
        useDefaultTargetList = true;
        customTargetListKey = string.Empty;
    }

    public void AddToIgnoreList(GooglyEyeTarget target) {
        // Keeping duplicates out means a single Remove fully un-ignores a target.
        if(!ignoredEyeTargets.Contains(target)) {
            ignoredEyeTargets.Add(target);
        }
    }

    public void RemoveFromIgnoreList(GooglyEyeTarget target) {
        ignoredEyeTargets.Remove(target);
    }

    void Update () {
        switch (eyeBehaviour) {
            case EyeBehaviour.LookAtFinger:
                UpdateLookAtPointer();
                break;
            case EyeBehaviour.LookAtClosestEyeTarget:
                UpdateLookAtObject();
                break;
            case EyeBehaviour.Manual:
                UpdateLookAtSpecificEyeTarget();
                break;
        }
    }

    void UpdateLookAtPointer() {
        

        if (Input.touchSupported) {
            if (Input.touchCount > 0) {
                Touch[] touches = Input.touches;
                // The first touch in the array becomes the followed finger only when none is
                // followed; other fingers are ignored until that one ends.
                if(!isFollowingFinger) {
                    followFingerId = touches[0].fingerId;
                    isFollowingFinger = true;
                }
                
                for (int i = 0; i < touches.Length; i++) {
                    if(touches[i].fingerId == followFingerId) {
                        // Releasing the finger leaves the pupils where they were this frame; the
                        // next frame with touches adopts touches[0] again.
                        if(touches[i].phase == TouchPhase.Ended || touches[i].phase == TouchPhase.Canceled) {
                            isFollowingFinger = false;
                        } else {
                            // The touch's z is 0, so the result lies on the camera's near plane
                            // for a perspective camera.
                            SetEyesTargetPosition(Camera.main.ScreenToWorldPoint(touches[i].position));
                        }
                        // A fingerId appears at most once per frame, so the search can stop here.
                        break;
                    }
                }
            }
        } else {
            // Without touch support the mouse is followed every frame, with no finger state kept.
            SetEyesTargetPosition(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        }
    }

    void UpdateLookAtSpecificEyeTarget() {
        // With no target, Manual leaves the pupils untouched, which is what lets LookAtDirection
        // hold.
        if (specificEyeTarget != null) {
            SetEyesTargetPosition(specificEyeTarget.position);
        }
    }

    void UpdateLookAtObject() {
        // Example: target A is found at frame 0, the flag stays false for about one second, and A
        // is followed even if B comes closer; after that a new query may pick B.
        if (isReadyToSwitchClosestEyeTarget) {
            Transform closestEyeTarget = GetClosestEyeTarget();
            // When nothing is found the previous target is kept and no cooldown starts, so the
            // query repeats next frame.
            if(closestEyeTarget != null) {
                lookAtClosestEyeTarget = closestEyeTarget;
                StartCoroutine(SwitchLookAtClosestEyeTargetCooldown());
            }
        }
        if(lookAtClosestEyeTarget != null) {
            SetEyesTargetPosition(lookAtClosestEyeTarget.position);
        }
    }

    Transform GetClosestEyeTarget() {
        if(useDefaultTargetList) {
            return EyeTargetManager.GetClosestEyeTarget(rectTransform.position, ignoredEyeTargets);
        } else {
            return EyeTargetManager.GetClosestEyeTargetFromCustomTargetList(rectTransform.position, customTargetListKey, ignoredEyeTargets);
        }
        
    }

    IEnumerator SwitchLookAtClosestEyeTargetCooldown() {
        isReadyToSwitchClosestEyeTarget = false;
        float waitTime = 1f;
        // The wait ends early if the target becomes null or the mode changes, so returning to
        // nearest-target mode re-queries promptly.
        while (waitTime > 0f && (lookAtClosestEyeTarget != null && eyeBehaviour == EyeBehaviour.LookAtClosestEyeTarget)) {
            yield return null;
            waitTime -= Time.deltaTime;
        }
        isReadyToSwitchClosestEyeTarget = true;
    }

    /// <summary>
    /// A disabled object stops the cooldown coroutine, so the hold is released here.
    /// </summary>
    void OnDisable() {
        isReadyToSwitchClosestEyeTarget = true;
    }

    void SetEyesTargetPosition(Vector3 position) {
        for (int i = 0; i < pupils.Length; i++) {
            pupils[i].LookAt(position);
        }
    }
}
