/*
 * Turns three per-axis animation curves into 3D points offset from this object's position. Both
 * point getters first pad any curve with fewer than two keys, then multiply a normalized parameter
 * by each curve's own duration (last key time minus first) and evaluate that axis there. The
 * selection gizmo samples 100 points and joins them with lines.
 */
using System;
using UnityEngine;

[Serializable]
public class Curve3D : MonoBehaviour
{
    public AnimationCurve curveX;
    public AnimationCurve curveY;
    public AnimationCurve curveZ;

    private void SanityCheckCurves()
    {
        SanityCheckCurve(curveX);
        SanityCheckCurve(curveY);
        SanityCheckCurve(curveZ);
    }

    /// <summary>
    /// Guarantees at least two keys. An empty curve gets keys at times 0 and 1, both with value 0.
    /// A one-key curve gets an extra key at time 1 with value 0.
    /// </summary>
    private void SanityCheckCurve(AnimationCurve curve)
    {
        bool nullCurve = curve.keys == null || curve.keys.Length == 0;
        bool badCurve = curve.keys == null || curve.keys.Length < 2;

        if (nullCurve)
        {
            curve.AddKey(0f, 0f);
        }

        if (badCurve)
        {
            curve.AddKey(1f, 0f);
        }
    }

    public Vector3[] GetPointsOnCurve(int nrofPoints)
    {
        // A negative count is treated as 0 and yields an empty array.
        nrofPoints = Mathf.Max(nrofPoints, 0);

        Vector3[] points = new Vector3[nrofPoints];

        Vector3 pos = transform.position;

        SanityCheckCurves();

        float timex = GetTotalCurveTime(GetCurveStartAndEndTime(curveX));
        float timey = GetTotalCurveTime(GetCurveStartAndEndTime(curveY));
        float timez = GetTotalCurveTime(GetCurveStartAndEndTime(curveZ));

        for (int i = 0; i < nrofPoints; i++)
        {
            // For counts above one, this spreads samples evenly from 0 to 1. For example, 5 points
            // give parameters 0, 0.25, 0.5, 0.75 and 1.
            float lerpTime = (float)i / (nrofPoints - 1);
            // Each axis is read at parameter times its own duration. A curve with keys from 0 to 2
            // is read from 0 to 2, while one with keys from 0 to 1 is read from 0 to 1.
            points[i] = pos + new Vector3(curveX.Evaluate(lerpTime * timex), curveY.Evaluate(lerpTime * timey), curveZ.Evaluate(lerpTime * timez));
        }

        return points;
    }

    public Vector3 GetPointOnCurve(float time)
    {
        SanityCheckCurves();

        float timex = GetTotalCurveTime(GetCurveStartAndEndTime(curveX));
        float timey = GetTotalCurveTime(GetCurveStartAndEndTime(curveY));
        float timez = GetTotalCurveTime(GetCurveStartAndEndTime(curveZ));

        // The single-point version scales time by each axis duration the same way as the sampling
        // loop.
        return transform.position + new Vector3(curveX.Evaluate(time * timex), curveY.Evaluate(time * timey), curveZ.Evaluate(time * timez));
    }

    private Vector2 GetCurveStartAndEndTime(AnimationCurve curve)
    {
        // AnimationCurve keeps its keys sorted by time, so the first and last keys give the span.
        float startTime = curve.keys[0].time;
        float endTime = curve.keys[curve.keys.Length - 1].time;
        return new Vector2(startTime, endTime);
    }

    private float GetTotalCurveTime(Vector2 curveTimes)
    {
        return curveTimes.y - curveTimes.x;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        // Draws 99 segments between 100 samples, and only while the object is selected.
        Vector3[] points = GetPointsOnCurve(100);
        for (int i = 0; i < points.Length - 1; i++)
        {
            Gizmos.DrawLine(points[i], points[i + 1]);
        }
    }
}
