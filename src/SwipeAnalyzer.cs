using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Analyzes swipes given by EventData from the TouchDetector class
/// </summary>
public class SwipeAnalyzer : MonoBehaviour {

    Dictionary<int, Swipe> swipes;      //The swipe for the corresponding pointerId

    Plane plane;                        //The plane used to raycast against

    public int nrofEventsInHistory = 10;                    //The number of events in the history
    public Vector2 allowedDirectionDeviation = Vector2.one * 0.2f;              //The allowed direction deviation. If this if exceeded, we assume the user changed direction

    //Delegates
    public delegate void OnSwipeChangedDirection(int fingerId, SwipeData swipeData, Vector2 newDirection);
    public delegate void OnSwipeEnded(int fingerId);

    //Events
    public event OnSwipeChangedDirection swipeChangedDirection;
    public event OnSwipeEnded swipeEnded;


    void Awake() {
        swipes = new Dictionary<int, Swipe>();
        // The plane passes through the world origin and faces along the camera's view, so swipe
        // points are projected onto a camera-facing plane rather than the table.
        plane = new Plane(Camera.main.transform.forward, Vector3.zero);
    }

    /// <summary>
    /// A swipe began.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnBeginSwipe(PointerEventData eventData) {

        if (swipes.ContainsKey(eventData.pointerId)) {
            swipes[eventData.pointerId].ResetSwipe();
        } else {
            // A Swipe is kept per pointer and reused, so its history buffers are only allocated
            // the first time that pointer swipes.
            swipes.Add(eventData.pointerId, new Swipe(nrofEventsInHistory));
        }

        // The begin event's delta becomes the reference direction that every later drag event is
        // compared against.
        swipes[eventData.pointerId].InitialDirection = eventData.delta.normalized;  //Set initial direction of this swipe to its delta at the begin event
    }

    /// <summary>
    /// A swipe is in progress
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnSwipe(PointerEventData eventData) {
        // This assumes OnBeginSwipe already ran for this pointer; otherwise the dictionary lookup
        // throws.
        Vector2 initialDirection = swipes[eventData.pointerId].InitialDirection;       //Get the initial direction of this swipe
        Vector2 currentDirection = eventData.delta.normalized;                         //Get the direction of the swipe

        if (DirectionsMatch(initialDirection, currentDirection)) {                     //If the direction of the swipe matches up with the initial direction, keep tracking the swipe
            swipes[eventData.pointerId].UpdateSwipe(GetWorldPositionOnPlane(eventData.position));
        } else {                                                                       //Otherwise, end the swipe and send a OnSwipeChangedDirection event. Then immediately start a new swipe with the new direction.
            // The data is captured before OnBeginSwipe resets the history, so listeners get the
            // finished segment and not an empty one.
            SwipeData data = swipes[eventData.pointerId].GetSwipeData();
            OnBeginSwipe(eventData);

            if (swipeChangedDirection != null) {
                swipeChangedDirection(eventData.pointerId, data, currentDirection);
            }
        }
    }

    /// <summary>
    /// The swipe ended
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnEndSwipe(PointerEventData eventData) {
        // No swipe data is sent here; listeners that want it must call GetSwipe with the pointer
        // id before the next begin resets it.
        if (swipeEnded != null) {
            swipeEnded(eventData.pointerId);
        }
    }

    /// <summary>
    /// Returns the point of the ray intersecting a previously set plane from a screen position
    /// </summary>
    /// <returns>The world position on the game plane.</returns>
    /// <param name="screenPosition">Screen position.</param>
    public Vector3 GetWorldPositionOnPlane(Vector3 screenPosition) {
        Ray ray = Camera.main.ScreenPointToRay(screenPosition);
        float distance;
        // If the ray runs parallel to the plane, Raycast gives a distance of zero and the ray
        // origin is returned.
        plane.Raycast(ray, out distance);
        return ray.GetPoint(distance);
    }

    /// <summary>
    /// Gets the swipe for a pointerId
    /// </summary>
    /// <returns>The swipe.</returns>
    /// <param name="pointerId">Pointer identifier.</param>
    public Swipe GetSwipe(int pointerId) {
        if (swipes.ContainsKey(pointerId)) {
            return swipes[pointerId];
        }

        return null;
    }

    /// <summary>
    /// Checks if two directions match
    /// </summary>
    /// <returns><c>true</c>, if the directions match, <c>false</c> otherwise.</returns>
    /// <param name="dir1">Dir1.</param>
    /// <param name="dir2">Dir2.</param>
    private bool DirectionsMatch(Vector2 dir1, Vector2 dir2) {

        // Both vectors are normalized, so each component of the difference lies between -2 and 2.
        // With the default 0.2, (1,0) against (0.98,0.2) still matches.
        Vector2 diff = dir1 - dir2;

        if (Mathf.Abs (diff.x) > allowedDirectionDeviation.x) {
            return false;
        }

        if (Mathf.Abs (diff.y) > allowedDirectionDeviation.y) {
            return false;
        }

        return true;
    }

}
