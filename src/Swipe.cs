using UnityEngine;

/// <summary>
/// Holds a fixed-size ring buffer of the latest positions and times for one pointer; older samples
/// are overwritten once it is full.
/// </summary>
public class Swipe {
    Vector3[] worldPositions;       //The world positions in the history cycle buffer
    float[] times;                  //The times of the history cycle buffer
    int arrayIndex;                 //The current array index
    bool arrayIndexHasWrappedAround;            //If the array index has wrapped around, taking the most recent index becomes more complicated
    int history;                   //The amount of events stored in the history
    Vector2 initialDirection = Vector2.zero;       //The initial direction of the swipe

    /// <summary>
    /// Initializes a new instance of the <see cref="Swipe"/> class.
    /// </summary>
    /// <param name="history">History.</param>
    public Swipe(int history) {
        this.history = history;
        worldPositions = new Vector3[history];
        times = new float[history];
        // The constructor fills the arrays here, and the same call later clears them when a
        // pointer's swipe restarts.
        ResetSwipe();
    }

    /// <summary>
    /// Gets or sets the initial direction.
    /// </summary>
    /// <value>The initial direction.</value>
    public Vector2 InitialDirection {
        get { return initialDirection; }
        set { initialDirection = value; }
    }

    /// <summary>
    /// Resets the history buffer
    /// </summary>
    public void ResetSwipe() {
        //Reset the arrays
        for (int i = 0; i < history; i++) {
            worldPositions[i] = Vector3.zero;
            times[i] = 0F;
        }

        arrayIndex = 0;     //Reset the index to 0
        arrayIndexHasWrappedAround = false; //Reset the wrap around bool
    }

    /// <summary>
    /// Updates the swipe history with a new world position
    /// </summary>
    /// <param name="worldPosition">World position.</param>
    public void UpdateSwipe(Vector3 worldPosition) {
        worldPositions[arrayIndex] = worldPosition;   //Set the world position at the index
        times[arrayIndex] = Time.time;               //Set the time at the index

        arrayIndex = NextIndex;                                             //Set the next array index and wrap around if necessary
        // Wrapping to 0 marks the buffer as full; from then on the oldest sample sits at
        // arrayIndex.
        if (arrayIndex == 0) {
            arrayIndexHasWrappedAround = true;
        }
    }

    /// <summary>
    /// Gets the array index for the next position.
    /// </summary>
    /// <value>The next array index.</value>
    public int NextIndex {
        get {
            // With history 10, index 9 is followed by 0.
            if (arrayIndex + 1 == history) {
                return 0;
            } else {
                return arrayIndex + 1;
            }
        }
    }

    /// <summary>
    /// Returns the swipe length. This is the diffence in position between the first position and the last position
    /// </summary>
    /// <returns>The swipe length.</returns>
    public Vector3 GetSwipeLength() {
        if (arrayIndexHasWrappedAround) {
            // Once wrapped, arrayIndex points at the slot about to be overwritten, which holds the
            // oldest sample.
            return worldPositions[PrevIndex] - worldPositions[arrayIndex];                       //The first position in the history has somewhere in the middle of the array, so make sure to get that
        } else {
            // Before any update PrevIndex is history - 1, a zeroed slot, so this gives zero
            // length. After one update both ends are index 0.
            return worldPositions[PrevIndex] - worldPositions[0];                                //The first position is at the first index of the array, so just take that
        }
    }

    /// <summary>
    /// Returns the swipe time. This is the difference in time between the first position stored and the last.
    /// </summary>
    /// <returns>The swipe time.</returns>
    public float GetSwipeTime() {
        if (arrayIndexHasWrappedAround) {
            return times[PrevIndex] - times[arrayIndex];                                             //The first position in the history has somewhere in the middle of the array, so make sure to get that
        } else {
            return times[PrevIndex] - times[0];                                                      //The first position is at the first index of the array, so just take that
        }
    }

    /// <summary>
    /// Returns the swipe speed. This is the swipe length divided by the swipe time
    /// </summary>
    /// <returns>The swipe speed as a velocity.</returns>
    public Vector3 GetSwipeSpeed() {
        Vector3 length = GetSwipeLength();
        float time     = GetSwipeTime();
        // With fewer than two samples the time is zero, so the raw length is returned as if the
        // time were one second.
        if (Mathf.Approximately (time, 0)) {
            return length;      //If, by whatever chance divides occurs, the time is 0 (possible when not enough history is collected), then divide by 1 instead, so that we still can get a swipe speed value.
        }

        return length / time;                                                                   //Get an world space unit per seconds speed from the swipe
    }

    /// <summary>
    /// Gets the swipe data.
    /// </summary>
    /// <returns>The swipe data.</returns>
    public SwipeData GetSwipeData() {
        SwipeData data;
        data.initialDirection = initialDirection;
        data.swipeLength = GetSwipeLength();
        data.swipeTime   = GetSwipeTime();
        data.swipeSpeed  = GetSwipeSpeed();

        return data;
    }

    /// <summary>
    /// Gets the index for the previous position
    /// </summary>
    /// <value>The index of the previous.</value>
    public int PrevIndex {
        get {
            // Stepping back from 0 gives the last slot, which stays correct for the newest sample
            // after a wrap.
            if (arrayIndex - 1 < 0) {
                return history - 1;
            } else {
                return arrayIndex - 1;
            }
        }
    }
}

/// <summary>
/// Struct containing the data of a swipe
/// </summary>
public struct SwipeData {
    public Vector2 initialDirection;    //The initial direction of the swipe
    public float swipeTime;             //The swipe time
    public Vector3 swipeLength;         //The swipe length
    public Vector3 swipeSpeed;          //The swipe speed in world space units per second

    /// <summary>
    /// Prints the swipe data to console
    /// </summary>
    public void Print() {
        Debug.LogFormat ("Swiped {0} units in {1} seconds. Speed: {2} u/s", swipeLength, swipeTime, swipeSpeed);
    }

}
