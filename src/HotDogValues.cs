/*
 * Holds tuning numbers shared by the hot dog scripts as static fields. They are not constants, so
 * a change at runtime affects every reader.
 */
using UnityEngine;

public class HotDogValues  {

    public static int scorePerChew = 5;
    public static int scorePerDog = 1;

    // score based off time score notification times
    public static Vector3 chewScoreNotificationPos = new Vector3(-2.1f, 0, 0);
    public static Vector3 timeScorePosIndent = new Vector3(0, -1, 0);
    public static Vector3 missNotificationPos = new Vector3(2.25f, -1, 0);

    /// <summary>
    /// Both HotDog and HotDogPart discard anything below this y.
    /// </summary>
    public static float bottomBoundary = -6f;
    public static float dropYValue = 1f;
    public static float zValueOfJaw = 4f;

    public static Vector3 jawUpPosition = new Vector3(-5.22f, 0, -0.02f);
    public static Vector3 jawDownPosition = new Vector3(-8.35f, 0, -0.02f);
    public static float jawSpeed = 12.25f;

    public static float jawOpenYValue = -8f;

    /// <summary>
    /// Clamp bounds for the dragged jaw: y stays within [-1.15, 0.35] and x within [-0.4, 0.4].
    /// </summary>
    public static float jawYUpBoundary = -1.15f;
    public static float jawYDownBoundary = 0.35f;
    public static float jawXLeftBoundary = -0.4f;
    public static float jawXRightBoundary = 0.4f;

    public static float swallowDelay = 0.25f;

    public static float velocityLimit = 25f;

    /// <summary>
    /// Impulse ranges used by HotDogPart.Spit.
    /// </summary>
    public static float rangeXMin = -40f;
    public static float rangeXMax = 40f;
    public static float rangeYMin = 10f;
    public static float rangeYMax = 20f;
}
