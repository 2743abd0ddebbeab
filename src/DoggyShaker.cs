/*
 * Turns drag input on a dog into head motion, saliva effects and score. The controller forwards
 * begin, drag and end events; drags slide the head's IK target sideways, and when the main bone's
 * rotation reaches a limit on either side the dog sprays, scores 10 and raises the slime meter. It
 * then waits for the head to swing back inside that limit before it can spray again. Swipe
 * direction changes from the controller's swipe analyzer push each rigidbody in
 * forceAffectedRigids sideways. Head movement starts only once StartReactingToShakes has run.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class DoggyShaker : MonoBehaviour {
    public Transform mainBone;
    float orgRotation;
    /// <summary>
    /// Set once in Awake to the starting z rotation plus and minus rotationLimitForSalivation; a
    /// start of 90 degrees gives 45 and 135.
    /// </summary>
    float maxLimitForSalivation, minLimitForSalivation;
    float rotationLimitForSalivation = 45;
    float angleOfheadAtLastSalivation = 0;
    /// <summary>
    /// True while a spray may fire; cleared after each spray and set again when the head returns
    /// inside the limit it passed, or when a new drag begins.
    /// </summary>
    bool readyToSalivate;

    public TargetJoint2D headIKJoint;
    float headIKMax, headIKMin, headIKMid;

    public Rigidbody2D[] forceAffectedRigids;
    float forceMultiplier = 500;

    Vector3 lastPointerPosition;
    bool reactToShakes;

    GoodDoggy goodDoggy;

    /// <summary>
    /// Score text heights for each side; each use flips the sign, so successive notifications on
    /// one side alternate between 0.2 and -0.2.
    /// </summary>
    float leftScorePosY = 0.2f;
    float rightScorePosY = 0.2f;

    private void Awake() {
        goodDoggy = GetComponent<GoodDoggy>();

        // The head IK target may move at most 3 units either side of where it starts.
        headIKMid = headIKJoint.target.x;
        headIKMax = headIKMid + 3;
        headIKMin = headIKMid - 3;

        orgRotation = mainBone.rotation.eulerAngles.z;
        maxLimitForSalivation = orgRotation + rotationLimitForSalivation;
        minLimitForSalivation = orgRotation - rotationLimitForSalivation;
    }

    public void StartReactingToShakes() {
        reactToShakes = true;
        // Subscribes through the controller's static accessor, so the controller must already
        // exist.
        DoggyShakeDownController.SwipeAnalyzer.swipeChangedDirection += OnSwipeChangedDirection;
    }

    public void OnBeginDrag(PointerEventData eventData) {
        // Stores the press position so the first OnDrag measures movement from here rather than
        // from an earlier drag.
        lastPointerPosition = Camera.main.ScreenToWorldPoint(eventData.position);
        goodDoggy.SwapBodyParts(true);
        goodDoggy.FadeDrool(false);
        goodDoggy.DripSalivaSlowly(false);
        goodDoggy.SpraySaliva(true);

        readyToSalivate = true;
    }

    public void OnDrag(PointerEventData eventData) {
        Vector3 currentPointerPosition = Camera.main.ScreenToWorldPoint(eventData.position);
        Vector3 pointerMovementDir = currentPointerPosition - lastPointerPosition;
        lastPointerPosition = currentPointerPosition;

        if (reactToShakes) {
            Vector2 target = headIKJoint.target;
            // The target moves opposite to the pointer: with the target at its middle 0, a pointer
            // moving 1 unit right gives -1, and anything past 3 either way is clamped.
            target.x -= pointerMovementDir.x;
            target.x = Mathf.Min(target.x, headIKMax);
            target.x = Mathf.Max(target.x, headIKMin);
            headIKJoint.target = target;

            SalivateIfHeadHasTurned();
        }
    }

    void SalivateIfHeadHasTurned() {
        float currentAngle = mainBone.rotation.eulerAngles.z;

        if (readyToSalivate) {
            bool headIsPastLeftLimit = currentAngle <= minLimitForSalivation;
            bool headIsPastRightLimit = currentAngle >= maxLimitForSalivation;

            if (headIsPastRightLimit || headIsPastLeftLimit) {
                if (headIsPastLeftLimit) {
                    goodDoggy.SpraySalivaOnLeftSide();
                }
                else {
                    goodDoggy.SpraySalivaOnRightSide();
                }

                ScoreCounter.UpdateCounter(10);

                Vector3 pos = GetScorePosition(headIsPastLeftLimit);
                ScoreCounter.ShowScoreNotificationAtPosition(pos, ScoreTextSize.Medium);
                SlimeOMeter.RaiseSlimeLevel();

                angleOfheadAtLastSalivation = currentAngle;
                readyToSalivate = false;
            }
        }
        else {
            // Re-arm only after the head comes back inside the limit it last passed, so holding
            // the head past a limit scores once.
            if (angleOfheadAtLastSalivation >= maxLimitForSalivation && currentAngle < maxLimitForSalivation) {
                readyToSalivate = true;
            }
            else if (angleOfheadAtLastSalivation <= minLimitForSalivation && currentAngle > minLimitForSalivation) {
                readyToSalivate = true;
            }
        }
    }

    Vector3 GetScorePosition(bool headIsAngledLeft) {
        Vector3 pos = (headIsAngledLeft)? Vector3.right * -2.5f : Vector3.right * 2.5f;

        if (headIsAngledLeft) {
            pos.y = leftScorePosY;
            // Flip so the next notification on this side appears mirrored vertically.
            leftScorePosY *= -1;
        }
        else {
            pos.y = rightScorePosY;
            rightScorePosY *= -1;
        }

        return pos;
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (reactToShakes) {
            Vector2 target = headIKJoint.target;
            // Snap the IK target back to its middle so the head rests when the drag ends.
            target.x = headIKMid;
            headIKJoint.target = target;
        }

        goodDoggy.FadeDrool(true);
        goodDoggy.DripSalivaSlowly(true);
        goodDoggy.SpraySaliva(false);
        goodDoggy.SwapBodyParts(false);
    }

    public void OnSwipeChangedDirection(int pointerId, SwipeData swipeData, Vector2 newDirection) {
        // Only the x component is used: a new direction with x of -1 pushes each rigidbody with
        // (-500, 0, 0).
        AddForce(Vector3.right * newDirection.x * forceMultiplier);
    }

    void AddForce(Vector3 force) {
        for (int i = 0; i < forceAffectedRigids.Length; i++) {
            forceAffectedRigids[i].AddForce(force);
        }
    }

    private void OnDestroy() {
        // The controller may be gone first when the scene unloads.
        if (DoggyShakeDownController.Instance != null) {
            DoggyShakeDownController.SwipeAnalyzer.swipeChangedDirection -= OnSwipeChangedDirection;
        }
    }
}
