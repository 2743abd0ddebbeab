using UnityEngine;

public static class Vector3Extensions {

    /// <summary>
    /// The same vector with z set to 0.
    /// </summary>
    public static Vector3 ZeroZValue (this Vector3 vector) {
        return new Vector3(vector.x, vector.y, 0f);
    }

}
