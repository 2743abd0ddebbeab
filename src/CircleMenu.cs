/*
 * Runs a carousel of slots that are children of content, turned about content's z axis. A drag
 * rotates content; letting go either coasts in a coroutine or snaps with a DOTween tween to a
 * multiple of the slot angle. After each rotation step, every slot is rescaled by its depth, so
 * with the default scales the front slot is largest. Items sit under each slot's first child, and
 * itemToSlotIndexMap records which slot holds each item. With fewer items than slots, rotation is
 * clamped to minAngle..maxAngle, and Update reports focus changes by slot index through the two
 * events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class CircleMenu : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points at this menu, so the last
    /// menu to wake wins.
    /// </summary>
    private static CircleMenu instance = null;

    public delegate void MenuItemEnteredFocus(int itemID);
    public delegate void MenuItemLostFocus(int itemID);
    /// <summary>
    /// Both events pass a slot index, not an item, so the index follows whatever item currently
    /// sits in that slot.
    /// </summary>
    public event MenuItemEnteredFocus menuItemEnteredFocusEvent;
    public event MenuItemLostFocus menuItemLostFocusEvent;

    public static CircleMenu Instance {
        get {
            return instance;
        }
    }

    /// <summary>
    /// maxScale goes to a slot at the front z, minScale to one at the back slot's z.
    /// </summary>
    public float maxScale = 0.75f;
    public float minScale = 0.5f;

    /// <summary>
    /// World z of slot 0 and the depth of the last slot behind it, measured once in Awake; they
    /// turn a slot's depth into a 0..1 lerp factor.
    /// </summary>
    private float frontZposition;
    private float maxDistanceFromFrontZ;

    public Transform content;
    /// <summary>
    /// Hierarchy order of content's children defines slot indices; each slot's first child is the
    /// scaled holder, and the item is the holder's first child.
    /// </summary>
    private Transform[] slots;

    private Dictionary<Transform, int> itemToSlotIndexMap;
    private int nrofItems;

    /// <summary>
    /// Only the pointer that began the drag can move or release the menu.
    /// </summary>
    private int pointerID;
    private bool isDragging;
    private Vector3 lastPointerWorldPos;
    /// <summary>
    /// World units of pointer travel per degree. Example: 8 slots give 45°, and slots 1.5 units
    /// apart give 1.5/45 ≈ 0.033, so a 0.33-unit drag turns 10°.
    /// </summary>
    private float rotSpeed;
    /// <summary>
    /// The world-x movement of the pointer in the last OnDrag call, not divided by time.
    /// </summary>
    private float currentDragSpeed;
    private float angleBetweenSlots;

    private bool movementIsRestricted;
    private float maxAngle;
    private float minAngle;
    private float maxPositiveRotation;
    private float maxNegativeRotation;

    /// <summary>
    /// Content's z Euler angle folded into -180..180, re-read from the transform instead of being
    /// summed.
    /// </summary>
    private float currentAngle;
    private bool isDecelerating;
    private Tweener centeringTweener;

    /// <summary>
    /// -1 means no slot is in focus.
    /// </summary>
    private int lastSlotInFocus = -1;

    /// <summary>
    /// Order matters: the slot angle must exist before rotSpeed divides by it, and the map must
    /// exist before AddItem runs.
    /// </summary>
    private void Awake() {
        FindSlots();
        CalculateAngleBetweenSlots();
        CalculateRotationSpeed();
        CalculateZDepth();
        itemToSlotIndexMap = new Dictionary<Transform, int>();
        instance = this;
    }

    /// <summary>
    /// Returns false without changing anything when every slot is taken. With addToFirstSlot, the
    /// item now in slot 0 moves to the free slot and the new item takes slot 0. Example: 2 items,
    /// add to first: the old slot 0 item goes to slot 2.
    /// </summary>
    public bool AddItem(Transform itemTransform, bool addToFirstSlot) {
        if(nrofItems < slots.Length) {
            int openSlot = nrofItems;
            nrofItems++;
            //Swap the first avatar with its current position in the menu
            if (addToFirstSlot && openSlot > 0) {
                Transform slotItemTransform = slots[0].GetChild(0).GetChild(0);
                // The moved item is unmapped first because PlaceItemInSlot uses Dictionary.Add,
                // which throws on a key already present.
                itemToSlotIndexMap.Remove(slotItemTransform);
                PlaceItemInSlot(slotItemTransform, openSlot);
                openSlot = 0;
            }
            PlaceItemInSlot(itemTransform, openSlot);
            SetMovementRestrictions(nrofItems);
            SetContentRotationAndScale();
            return true;
        }
        return false;
    }

    /// <summary>
    /// worldPositionStays is false, so the item takes the holder's space and is then centred at
    /// unit scale.
    /// </summary>
    private void PlaceItemInSlot(Transform itemTransform, int slotIndex) {
        itemTransform.SetParent(slots[slotIndex].GetChild(0), false);
        itemTransform.localPosition = Vector3.zero;
        itemTransform.localScale = Vector3.one;
        itemToSlotIndexMap.Add(itemTransform, slotIndex);
    }

    /// <summary>
    /// Transforms not in the map are ignored. Movement is stopped first so no drag, coast or tween
    /// turns content while items shift. The removed item's parent is left as is; only the map
    /// forgets it.
    /// </summary>
    public void RemoveItem(Transform itemTransform) {
        if (itemToSlotIndexMap.ContainsKey(itemTransform)) {
            InterruptAllMovement();
            // Remove the item from the map, and update the other indices to
            // be one index less than their old position
            int index = itemToSlotIndexMap[itemTransform];
            int i = index;
            // Every item after the removed slot moves down one. Example: items in slots 0..3,
            // remove slot 1: slot 2 goes to 1 and slot 3 goes to 2.
            for (int j = 0; j < nrofItems; j++) {
                if (j > index) {
                    Transform jTransform = slots[j].GetChild(0).GetChild(0);
                    jTransform.SetParent(slots[i].GetChild(0), false);
                    itemToSlotIndexMap[jTransform] = i;
                    i += 1;
                }
            }
            itemToSlotIndexMap.Remove(itemTransform);
            nrofItems -= 1;
            SetMovementRestrictions(nrofItems);
            // If the shrunken range no longer holds the current angle, content turns straight to
            // the nearest bound. Example: 3 items (−45..45) at 45, remove one: the range becomes
            // −45..0, so the turn is −45.
            float deltaAngle = 0f;
            if(currentAngle < minAngle) {
                deltaAngle = minAngle - currentAngle;
            } else if(currentAngle > maxAngle) {
                deltaAngle = maxAngle - currentAngle;
            }
            content.Rotate(Vector3.forward, deltaAngle);
            SetContentRotationAndScale();
            UpdateCurrentRotation(deltaAngle);
        }
    }

    /// <summary>
    /// The R key only logs the rotation. Focus events fire only when the focused slot changes: loss
    /// for the old slot, then entry for the new one. When nothing is in focus, loss fires once and
    /// the -1 from IsFocusedOnSlot is stored.
    /// </summary>
    private void Update() {
        if (Input.GetKeyDown(KeyCode.R)) {
            Debug.Log("Menu rotation: " + content.rotation.eulerAngles.z + " current angle " + currentAngle);
        }
        int focusedSlot;
        if (IsFocusedOnSlot(out focusedSlot)) {
            if (focusedSlot != lastSlotInFocus) {
                if(lastSlotInFocus != -1 && menuItemLostFocusEvent != null) {
                    menuItemLostFocusEvent(lastSlotInFocus);
                }
                if(menuItemEnteredFocusEvent != null) {
                    menuItemEnteredFocusEvent(focusedSlot);
                }
                lastSlotInFocus = focusedSlot;
            }
        } else if (lastSlotInFocus != -1) {
            {
                if(menuItemLostFocusEvent != null) {
                    menuItemLostFocusEvent(lastSlotInFocus);
                }
                lastSlotInFocus = focusedSlot;
            }
        }
    }

    private void FindSlots() {
        slots = new Transform[content.childCount];
        for (int i = 0; i < content.childCount; i++) {
            slots[i] = content.GetChild(i);
        }
    }

    /// <summary>
    /// Example: 8 slots give 45°; one slot gives 0.
    /// </summary>
    private void CalculateAngleBetweenSlots() {
        if (slots.Length > 1) {
            angleBetweenSlots = 360f / slots.Length;
        } else {
            angleBetweenSlots = 0f;
        }
    }

    /// <summary>
    /// Uses the local distance from slot 0 to slot 1; with a single slot rotSpeed stays 0.
    /// </summary>
    private void CalculateRotationSpeed() {
        if (slots.Length > 1) {
            Vector3 dist = slots[1].localPosition - slots[0].localPosition;
            rotSpeed = dist.magnitude / angleBetweenSlots;
        } else {
            rotSpeed = 0;
        }
    }

    private void CalculateZDepth() {
        frontZposition = slots[0].position.z;
        float backZposition = slots[slots.Length - 1].position.z;
        maxDistanceFromFrontZ = backZposition - frontZposition;
    }

    /// <summary>
    /// Each filled slot after slot 0 widens the range by one step, odd indices on the negative side
    /// and even on the positive side. Example: 5 items, 45° steps: min −90, max 90. Full menus
    /// leave the old bounds, which are only read while restricted.
    /// </summary>
    private void SetMovementRestrictions(int nrofAvatars) {
        movementIsRestricted = (nrofAvatars < slots.Length);
        if (movementIsRestricted) {
            maxAngle = minAngle = 0f;
            for (int i = 0; i < slots.Length; i++) {
                if (i > 0 && i < nrofAvatars) {
                    if (i % 2 == 0) {
                        maxAngle += angleBetweenSlots;
                    } else {
                        minAngle -= angleBetweenSlots;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clearing isDecelerating ends a running Decelerate loop on its next frame.
    /// </summary>
    private void InterruptAllMovement() {
        if(centeringTweener != null && centeringTweener.IsPlaying()) {
            centeringTweener.Kill();
        }
        isDragging = false;
        isDecelerating = false;
    }

    /// <summary>
    /// A drag already in progress is not taken over by another pointer; starting a drag stops any
    /// coast or tween.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) {
        if (!isDragging) {
            isDragging = true;
            isDecelerating = false;
            if (centeringTweener != null && centeringTweener.IsPlaying()) {
                centeringTweener.Kill();
            }
            pointerID = eventData.pointerId;
            lastPointerWorldPos = Camera.main.ScreenToWorldPoint(eventData.position);
            currentDragSpeed = 0f;
        }
    }

    /// <summary>
    /// Only horizontal world movement counts, turned into degrees through rotSpeed.
    /// </summary>
    public void OnDrag(PointerEventData eventData) {
        if (isDragging && eventData.pointerId == pointerID) {
            Vector3 currPointerWorldPos = Camera.main.ScreenToWorldPoint(eventData.position);
            Vector3 pointerDisplacement = currPointerWorldPos - lastPointerWorldPos;
            lastPointerWorldPos = currPointerWorldPos;
            currentDragSpeed = pointerDisplacement.x;
            float rotation = currentDragSpeed / rotSpeed;
            Rotate(rotation);
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (isDragging && eventData.pointerId == pointerID) {
            isDragging = false;
            StartCoroutine(Decelerate());
        }
    }

    /// <summary>
    /// Clamps the step so the angle stays in range. Example: at 80 with max 90, a 15° step becomes
    /// 10°.
    /// </summary>
    private void Rotate(float rotation) {
        if(movementIsRestricted) {
            float tempAngle = currentAngle + rotation;
            if (tempAngle < minAngle) {
                rotation = minAngle - currentAngle;
            } else if (tempAngle > maxAngle) {
                rotation = maxAngle - currentAngle;
            }
        }
        content.Rotate(Vector3.forward, rotation);
        SetContentRotationAndScale();
        UpdateCurrentRotation(rotation);
    }

    /// <summary>
    /// Example: a 270° Euler angle becomes −90.
    /// </summary>
    private void UpdateCurrentRotation (float amount) {
        currentAngle = content.rotation.eulerAngles.z;
        if (currentAngle > 180) {
            currentAngle -= 360;
        }
    }

    /// <summary>
    /// Resetting forward keeps each slot facing the camera whatever content's rotation. Example: a
    /// slot halfway back gets Lerp(0.75, 0.5, 0.5) = 0.625; Lerp clamps the factor to 0..1.
    /// </summary>
    private void SetContentRotationAndScale() {
        for (int i = 0; i < slots.Length; i++) {
            slots[i].forward = Vector3.forward;
            float distToFrontZ = slots[i].position.z - frontZposition;
            float scale = Mathf.Lerp(maxScale, minScale, distToFrontZ / maxDistanceFromFrontZ);
            slots[i].GetChild(0).localScale = Vector3.one * scale;
        }
    }

    /// <summary>
    /// Picks one of three endings from the release velocity in degrees per second. Below 45, or
    /// when the target is here or behind the motion, it snaps to the nearest slot. Below 200 it
    /// steps one slot on. Above that it coasts under constant deceleration.
    /// </summary>
    private IEnumerator Decelerate() {
        isDecelerating = true;

        float v = GetCurrentVelocity();
        float stoppingDistance = GetStoppingDistance(v);

        if (Mathf.Abs(v) < 45f || Mathf.Approximately(stoppingDistance, 0f) || stoppingDistance * v < 0f) { // This might be too far off from being zero to compare.
            StepToNearest();
        } else if (Mathf.Abs(v) < 200f) {
            StepToNext(v);
        } else {
            // Chosen so the coast stops exactly stoppingDistance away: a = v²/2d and T = 2d/v.
            // Example: v 400, d 90 gives a ≈ 889 and T 0.45 s, with travel 180 − 90 = 90.
            float a = v / (stoppingDistance / (v / 2f));
            float stoppingTime = v / a;
            Quaternion startRotation = content.rotation;

            float t = 0f;
            float displacement = 0f;
            while (isDecelerating && t < stoppingTime) {
                t += Time.deltaTime;
                t = Mathf.Clamp(t, 0, stoppingTime);

                displacement = v * t + 0.5f * -a * (t * t);

                // Each frame restarts from the start rotation and applies the total displacement,
                // so per-frame errors do not add up.
                content.rotation = startRotation;
                content.Rotate(Vector3.forward, displacement);
                SetContentRotationAndScale();
                yield return null;
            }

            // currentAngle is only refreshed after the coast; focus tracking reads the transform,
            // so it still updates meanwhile.
            UpdateCurrentRotation(displacement);
        }
        isDecelerating = false;
    }

    /// <summary>
    /// Degrees moved in the last drag frame over the smoothed frame time, clamped to ±1000.
    /// Example: 10° at 0.02 s is 500°/s.
    /// </summary>
    private float GetCurrentVelocity() {
        float v = (currentDragSpeed / rotSpeed) / Time.smoothDeltaTime;
        v = (v > 0f) ? Mathf.Min(v, 1000f) : Mathf.Max(v, -1000f);
        return v;
    }

    /// <summary>
    /// An additive local rotation over 0.25 s; each tween update rescales the slots and refreshes
    /// currentAngle.
    /// </summary>
    private void StepToNearest() {
        float desiredAngle = GetNearestEvenRotation();
        Vector3 rotationVector = Vector3.forward * (desiredAngle - currentAngle);

        centeringTweener = content.DOBlendableRotateBy(rotationVector, 0.25f, RotateMode.LocalAxisAdd).SetEase(Ease.OutSine)
            .OnUpdate(() => {
                SetContentRotationAndScale();
                UpdateCurrentRotation(1f);
            });
    }
    
    /// <summary>
    /// Example: 100° with 45° steps rounds 2.22 to 2, giving 90°; Mathf.RoundToInt sends .5 to the
    /// even integer.
    /// </summary>
    private float GetNearestEvenRotation() {
        float angleRoundedToNearestIncrement = Mathf.RoundToInt(currentAngle / angleBetweenSlots) * angleBetweenSlots;
        if(movementIsRestricted) {
            angleRoundedToNearestIncrement = Mathf.Max(minAngle, angleRoundedToNearestIncrement);
            angleRoundedToNearestIncrement = Mathf.Min(maxAngle, angleRoundedToNearestIncrement);
        }
        return angleRoundedToNearestIncrement;
    }

    /// <summary>
    /// Example: from 100° moving positive, the target is 90 + 45 = 135°, then clamped.
    /// </summary>
    private void StepToNext(float v) {
        float desiredAngle = GetNearestEvenRotation();
        desiredAngle = v > 0f ? desiredAngle + angleBetweenSlots : desiredAngle - angleBetweenSlots;
        if (movementIsRestricted) {
            desiredAngle = Mathf.Max(minAngle, desiredAngle);
            desiredAngle = Mathf.Min(maxAngle, desiredAngle);
        }
        Vector3 rotationVector = Vector3.forward * (desiredAngle - currentAngle);

        centeringTweener = content.DOBlendableRotateBy(rotationVector, 0.5f, RotateMode.LocalAxisAdd).SetEase(Ease.OutSine)
            .OnUpdate(() => {
                SetContentRotationAndScale();
                UpdateCurrentRotation(1f);
            });
    }

    /// <summary>
    /// For non-zero v the projected travel simplifies to (v/2)·(1/2.5) = 0.2·v degrees. Example: v
    /// 400 at 10° projects 90°, already a 45° multiple, so it returns 80.
    /// </summary>
    private float GetStoppingDistance(float v) {
        float a = 2.5f;
        float stoppingTime = v * a;
        float currentDragDistance = ((v / 2) * (v / stoppingTime)); //SUVAT Shizzle.
        float stoppingAngle = Mathf.RoundToInt((currentAngle + currentDragDistance) / angleBetweenSlots) * angleBetweenSlots;
        if(movementIsRestricted) {
            stoppingAngle = Mathf.Max(minAngle, stoppingAngle);
            stoppingAngle = Mathf.Min(maxAngle, stoppingAngle);
        } 
        return stoppingAngle - currentAngle;
    }

    /// <summary>
    /// Slot i counts as focused when content's z angle is within 5° of i steps. Example: 8 slots at
    /// 92° give slot 2 (85..95); the first match wins.
    /// </summary>
    private bool IsFocusedOnSlot(out int focusedSlot) {
        float focusAngle = content.transform.rotation.eulerAngles.z;
        focusAngle = Mathf.Clamp(focusAngle, 0f, 360f);

        float currentSlotAngle = 0f;
        float focusRange = 5f;
        for (int i = 0; i < slots.Length; i++) {
            float smallerAngle, largerAngle;
            GetAnglesLeftAndRightOf(currentSlotAngle, focusRange, out smallerAngle, out largerAngle);
            bool isFocused = (focusAngle >= smallerAngle && focusAngle <= largerAngle);
            // A window that crosses 0°, such as 355..5 for slot 0, is checked as two ranges.
            if(smallerAngle > largerAngle) {
                isFocused = (focusAngle >= 0 && focusAngle <= largerAngle) || (focusAngle <= 360 && focusAngle >= smallerAngle);
            }
            if (isFocused) {
                focusedSlot = i;
                return true;
            }
            currentSlotAngle += angleBetweenSlots;
        }
        focusedSlot = -1; // Not colliding any menus
        return false;
    }

    /// <summary>
    /// Example: angle 0 with 5 gives 355 and 5, so smaller above larger marks a wrapped window.
    /// </summary>
    private void GetAnglesLeftAndRightOf(float angle, float distToSideAngles, out float smallerAngle, out float largerAngle) {
        smallerAngle = angle - distToSideAngles;
        largerAngle = angle + distToSideAngles;
        if (smallerAngle < 0f) {
            smallerAngle += 360f;
        }
        if(largerAngle >= 360f) {
            largerAngle -= 360f;
        }
    }

    private void OnDestroy() {
        if (instance == this) {
            instance = null;
        }
    }
}
