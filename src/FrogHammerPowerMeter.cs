/*
 * Draws an arc of line points around the hammer's pivot to show the force of the current wind-up,
 * coloured with gradients built from three colours. The hammer sets its rest and wind-up angles
 * once through SetExtremeAngles. It then calls DrawMeter with a force from 0 to 1 on each drag,
 * and force 0 hides the line.
 */
using UnityEngine;

public class FrogHammerPowerMeter : MonoBehaviour
{
    public Gradient[] gradients;
    /// <summary>
    /// Indices 0, 1 and 2 are read, so at least three colours are needed.
    /// </summary>
    public Color[] colors;
    private LineRenderer lineRenderer;
    private Transform hammerHead;
    private Transform hammerPivot;
    /// <summary>
    /// Offset from the root transform, which serves as the pivot, to this object; it is rotated
    /// about z to place each arc point.
    /// </summary>
    private Vector3 distToPivot;
    private float hammerDownAngle = 2f;
    private float hammerUpAngle = -25f;
    private float angleInterval = -27f;

    private void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
        hammerHead = transform;
        hammerPivot = hammerHead.root;
        distToPivot = hammerHead.position - hammerPivot.position;
        Debug.Log(distToPivot);
    }

    public void SetExtremeAngles(float hammerDown, float hammerUp)
    {
        hammerDownAngle = hammerDown;
        // The meter reaches 3° past the hammer's wind-up limit; with (2, -25) the arc spans 2° to
        // -28°, an interval of -30°.
        hammerUpAngle = hammerUp - 3f;
        angleInterval = (hammerUpAngle - hammerDownAngle);
    }

    public void DrawMeter(float force)
    {
        // With the angles above, force 0.5 gives -13°, so the arc covers 15° starting at 2°.
        float toAngle = hammerDownAngle + Mathf.Lerp(0f, angleInterval, force);
        SetPositions(hammerDownAngle, toAngle);
        SetGradientColor(force);
    }

    private void SetSolidColor(float force)
    {
        Color color = Color.white;
        if (force < 0.5f)
        {
            // Blends colors[0] to colors[1] over the lower half of the force range and colors[1]
            // to colors[2] over the upper half; the line then shows that single colour at half
            // alpha.
            color = Vector3ToColor(Vector3.Lerp(ColorToVector(colors[0]), ColorToVector(colors[1]), force * 2f));
        }
        else
        {
            color = Vector3ToColor(Vector3.Lerp(ColorToVector(colors[1]), ColorToVector(colors[2]), force * 2f - 1f));
        }
        Gradient gradient = new Gradient();
        GradientColorKey[] colorKeys = new GradientColorKey[] { new GradientColorKey(color, 0f) };
        GradientAlphaKey[] alphaKeys = new GradientAlphaKey[] { new GradientAlphaKey(0.5f, 0f) };
        gradient.SetKeys(colorKeys, alphaKeys);
        lineRenderer.colorGradient = gradient;
    }

    private void SetGradientColor(float force)
    {
        Gradient gradient = new Gradient();
        GradientColorKey[] colorKeys = null;
        Color outColor = Color.white;
        if (force < 0.5f)
        {
            // Below half force, the line fades from colors[0] to the blended end colour.
            outColor = Vector3ToColor(Vector3.Lerp(ColorToVector(colors[0]), ColorToVector(colors[1]), force * 2f));
            colorKeys = new GradientColorKey[] {
                new GradientColorKey(colors[0], 0f),
                new GradientColorKey(outColor, 1f) };
        }
        else
        {
            float interVal = force * 2f - 1f;
            outColor = Vector3ToColor(Vector3.Lerp(ColorToVector(colors[1]), ColorToVector(colors[2]), interVal));
            // Placing colors[1] at 0.5 / force keeps it at the half-force point of the arc; at
            // force 0.8 it sits 62.5% along the line.
            colorKeys = new GradientColorKey[] {
                new GradientColorKey(colors[0], 0f),
                new GradientColorKey(colors[1], 0.5f / force),
                new GradientColorKey(outColor, 1f) };
        }
        GradientAlphaKey[] alphaKeys = new GradientAlphaKey[] { new GradientAlphaKey(0.75f, 0f) };
        gradient.SetKeys(colorKeys, alphaKeys);
        lineRenderer.colorGradient = gradient;
    }

    private Vector3 ColorToVector(Color color)
    {
        return new Vector3(color.r, color.g, color.b);
    }

    private Color Vector3ToColor(Vector3 color)
    {
        return new Color(color.x, color.y, color.z);
    }

    private void SetPositions(float fromAngle, float toAngle)
    {
        // One point per degree of arc; a span of 2° or less, which includes force 0, draws
        // nothing.
        int numPositions = Mathf.CeilToInt(Mathf.Abs(toAngle - fromAngle));
        if (numPositions > 2)
        {
            lineRenderer.positionCount = numPositions;
            float angleInterval = (toAngle - fromAngle) / numPositions;
            float angle;
            Vector3[] positions = new Vector3[numPositions];
            for (int i = 0; i < numPositions; i++)
            {
                // Points step from hammerDownAngle by equal shares of the span, so the last point
                // stops one step short of toAngle.
                angle = hammerDownAngle + i * angleInterval;
                positions[i] = hammerPivot.position +
                    Quaternion.Euler(Vector3.forward * angle) * distToPivot;
            }
            lineRenderer.SetPositions(positions);
        }
        else
        {
            lineRenderer.positionCount = 0;
        }
    }
}
