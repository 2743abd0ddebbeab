/*
 * Draws the line for one continuous squirt of a topping on a wagon. Create loads the topping's
 * prefab and parents it to the wagon without keeping its world position, so its points live in
 * wagon space, then sets it up. The wagon feeds hit points through AddPoint, reads GetLength when
 * the string closes, and calls ToppingStringStretchesOverPoints when judging a perfect hotdog.
 */
using UnityEngine;
using System.Collections.Generic;

public class ToppingString : MonoBehaviour
{
    public HotdogToppings toppingType;

    private LineRenderer lineRenderer;
    private List<Vector3> points;
    private Vector3 lastAddedPoint;

    public static ToppingString Create(HotdogWagon hotdog, HotdogToppings topping)
    {
        GameObject toppingString = LoadToppingString(topping);
        toppingString.transform.SetParent(hotdog.transform, false);
        ToppingString newToppingString = toppingString.GetComponent<ToppingString>();
        newToppingString.Init();

        return newToppingString;
    }

    private static GameObject LoadToppingString(HotdogToppings topping)
    {
        // Mustard has its own prefab; every other topping gets the ketchup one.
        switch (topping)
        {
            case HotdogToppings.Mustard:
                return Instantiate(Resources.Load("CatchUp/MustardString")) as GameObject;
            case HotdogToppings.Ketchup:
            default:
                return Instantiate(Resources.Load("CatchUp/KetchupString")) as GameObject;
        }
    }

    private void Init ()
    {
        lineRenderer = GetComponent<LineRenderer>();
        points = new List<Vector3>();
    }

    public void AddPoint(Vector3 point)
    {
        // The first point is always kept; later points only if they are at least about 0.087 units
        // (the square root of 0.0075) from the last kept one, so a held squirt does not pile up
        // points.
        bool add = points.Count == 0;

        if (!add)
            add = (point - lastAddedPoint).sqrMagnitude >= 0.0075f;
        
        if (add)
        {
            points.Add(point);
            lastAddedPoint = point;
            // The renderer's point count grows by one with each kept point, so it stays in step
            // with the list.
            lineRenderer.positionCount = points.Count;
            lineRenderer.SetPosition(points.Count - 1, point);
        }
    }

    public float GetLength()
    {
        // Sum of segment lengths, or 0 for fewer than two points. For example, (0,0), (3,0) and
        // (3,4) give 3 + 4 = 7.
        float length = 0.0f;
        if (points.Count > 1)
        {
            Vector3 difference;
            for (int pointIndex = 1; pointIndex < points.Count; pointIndex++)
            {
                difference = points[pointIndex] - points[pointIndex - 1];
                length += difference.magnitude;
            }
        }

        return length;
    }
    
    public bool ToppingStringStretchesOverPoints(Vector3 start, Vector3 end)
    {
        if (points.Count >= 2)
        {
            // Only the end points' x values are compared: the first point must be at or right of
            // start.x, and the last at or left of end.x. With start -1 and end 1, a string from
            // -0.5 to 0.8 passes and one from -1.5 to 0.8 fails.
            return (points[0].x >= start.x) && (points[points.Count-1].x <= end.x);
        }
        return false;
    }
}
