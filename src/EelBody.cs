using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Eel spine: a fixed number of points spaced distBetweenPoints apart that scroll down, with a new
/// head point added at the top that eases sideways between random X targets.
/// </summary>
public class EelBody : MonoBehaviour
{
    private Vector3[] bodyPoints;
    private int turnedSegments;
    private float turnTowardsX;
    private float previousX;
    private float previousStep;
    private List<Vector3> bodyPointInterval;

    private Vector3 bodyStartPoint = new Vector3(0f, 2f, 0f);
    private int nrofSegments = 45;
    private float distBetweenPoints = .25f;
    private int turnAfterNrOfSegments = 10;
    private float maxX = 2f;

    void Awake()
    {
        bodyPointInterval = new List<Vector3>();
    }

    public void Init()
    {
        // Init must run before any other call; before it bodyPoints is null.
        bodyPoints = new Vector3[nrofSegments];

        Vector3 pos = bodyStartPoint;
        for (int i = 0; i < bodyPoints.Length; i++)
        {
            bodyPoints[i] = pos;
            // The initial body is a vertical line going down from (0, 2, 0); 45 points at 0.25
            // spacing reach y = -9.
            pos += -Vector3.up * distBetweenPoints;
        }

        StartNewTurn();
    }

    //Return a number of body points, the first of which is at a position of startPointY, in worldSpace
    public Vector3[] GetBodyPointsAtYAndBelow(float startPointY, int maxNrofPoints)
    {
        bodyPointInterval.Clear();

        for (int i = 0; i < bodyPoints.Length; i++)
        {
            //If bodyPointInterval has no points and bodyPoints[i] is above startPointY and bodyPoints[i+1] is below startPointY, we have found the first point
            if (bodyPointInterval.Count == 0 &&
                bodyPoints[i].y > startPointY &&
                bodyPoints[i + 1].y < startPointY)
            {
                Vector3 normalY = Vector3.up * (startPointY - bodyPoints[i].y);
                Vector3 normalDir = bodyPoints[i + 1] - bodyPoints[i];

                // Moves along the segment by the part that drops to startPointY, giving the
                // interpolated point on the segment at startPointY.
                bodyPointInterval.Add(bodyPoints[i] + normalDir * (normalY.y / normalDir.y));
            }

            //If we already have our first interval point, keep adding points until we have maxNrofPoints
            if (bodyPoints[i].y <= startPointY)
            {
                bodyPointInterval.Add(bodyPoints[i]);
            }

            if (bodyPointInterval.Count == maxNrofPoints)
            {
                break;
            }
        }

        return bodyPointInterval.ToArray();
    }

    //Return a number of body points, the first of which is a certain sqrdistance from neck, in worldSpace
    public Vector3[] GetBodyPointsAtDistFromNeck(float sqrDist, int maxNrofPoints)
    {
        bodyPointInterval.Clear();

        Vector3 neckPos = Vector3.zero;
        bool foundNeck = false;

        float currSqrDist = 0;

        for (int i = 0; i < bodyPoints.Length; i++)
        {
            //Find neck
            if (!foundNeck)
            {
                //Loop body until we find the first point below 0 y
                if (bodyPoints[i].y >= 0f && bodyPoints[i + 1].y < 0f)
                {
                    //Project from first body point into second body point
                    //moving an amount of y equal to how much bodypoint itt has passed below 0f
                    Vector3 normalY = Vector3.up * (0f - bodyPoints[i].y);
                    Vector3 normalDir = bodyPoints[i + 1] - bodyPoints[i];

                    //Neck pos is first body point + the part of the segment that drops this amount
                    neckPos = bodyPoints[i] + normalDir * (normalY.y / normalDir.y);
                    foundNeck = true;

                    Debug.Log("Found eel neck! "+neckPos);
                }
            }
            //Found neck, now search for desired sqr dist
            else
            {
                if(bodyPointInterval.Count == 0)
                {
                    Vector3 neckToBodyPoint = bodyPoints[i] - neckPos;
                    Debug.Log(i + "A " + neckToBodyPoint +" "+ currSqrDist);
                    // The length walked along the body so far, squared, is compared with sqrDist.
                    float walkedDist = Mathf.Sqrt(currSqrDist) + neckToBodyPoint.magnitude;
                    if ( walkedDist * walkedDist >= sqrDist)
                    {
                        float counterOverShot = walkedDist - Mathf.Sqrt(sqrDist);
                        bodyPointInterval.Add(bodyPoints[i] - neckToBodyPoint.normalized * counterOverShot );
                    }
                    else
                    {
                        // The walk moves forward one point, and later segments are measured from
                        // this point.
                        neckPos = bodyPoints[i];
                        currSqrDist = walkedDist * walkedDist;
                    }
                }
                else
                {
                    bodyPointInterval.Add(bodyPoints[i]);
                }
            }

            if (bodyPointInterval.Count == maxNrofPoints)
            {
                break;
            }
        }

        return bodyPointInterval.ToArray();
    }

    public void MoveBody(float currentMoveSpeed)
    {
        //Move all body points forward
        Vector3 deltaForwardStep = Vector3.up * currentMoveSpeed * Time.deltaTime;
        for (int i = 0; i < bodyPoints.Length; i++)
        {
            // Points move down rather than the eel moving up; the head stays near bodyStartPoint.
            bodyPoints[i] -= deltaForwardStep;
        }

        //Track e head position at bodyStartPoint y, create new head point
        //out of direction from prevHead point and next head point
        if (bodyPoints[0].y <= bodyStartPoint.y - distBetweenPoints)
        {
            AddNewBodyPoint();
        }
    }

    private void AddNewBodyPoint()
    {
        turnedSegments++;

        int lastindex = bodyPoints.Length - 1;
        //Move all body points closer to target - make head point the target
        for (int i = lastindex; i >= 0; i--)
        {
            if (i > 0)
            {
                // Each point takes the value of the one above it; the tail point is dropped, so
                // the count stays fixed.
                bodyPoints[i] = bodyPoints[i - 1];
            }
            else
            {
                //Set head point -x position off direction towards last turn point
                bodyPoints[i] += Vector3.up * distBetweenPoints;
                // Head X eases from previousX to turnTowardsX over the turn; t reaches 1 on the
                // last segment of the turn.
                bodyPoints[i].x = EaseInOutCubic(previousX, turnTowardsX, (float)turnedSegments / turnAfterNrOfSegments);
            }
        }

        if (turnedSegments == turnAfterNrOfSegments)
        {
            StartNewTurn();
        }
    }

    //cubic easeInOutCubic Easing
    float EaseInOutCubic( float startValue, float endValue, float t)
    {
        // Standard ease-in-out cubic: t runs 0 to 1 and is rescaled to 0 to 2 so each half uses
        // its own cubic.
        t /= .5f;
        float heightBetweenValues = endValue - startValue;
        if (t < 1) return heightBetweenValues /2 * t * t * t + startValue;
        t -= 2;
        return heightBetweenValues /2 * (t * t * t + 2f) + startValue;
    }

    private void StartNewTurn()
    {
        turnedSegments = 0;
        // The int max is exclusive, so a default turn lasts 10 to 19 segments, and higher
        // multipliers give shorter turns.
        turnAfterNrOfSegments = Random.Range(ShortestTurn, LongestTurn);
        previousX = turnTowardsX;
        
        // The step can cross zero up to the far bound; for example at X = 1.5 it is at most 3.5,
        // reaching -2.
        float maxStepPosible = Mathf.Abs(turnTowardsX) + maxX;
        float min = previousStep > .5f ? 0f : .5f; //Ensure possibility for eel to step on its own tracks
        float rndStep = Random.Range(min, maxStepPosible);
        previousStep = rndStep;

        float targetTryOne = turnTowardsX + rndStep;
        float targetTryTwo = turnTowardsX - rndStep;

        // When one direction goes past plus or minus maxX, the other is taken; otherwise one is
        // chosen at random.
        if (Mathf.Abs(targetTryOne) > maxX) turnTowardsX = targetTryTwo;
        else if (Mathf.Abs(targetTryTwo) > maxX) turnTowardsX = targetTryOne;
        else turnTowardsX = Random.Range(0, 10) % 2 == 1 ? targetTryTwo : targetTryOne;
    }

    private int ShortestTurn
    {
        get
        {
            switch (ScoreCounter.GetMultiplier())
            {
                case ScoreMultiplier.x2: return 9;
                case ScoreMultiplier.x3: return 8;
                default:
                    return 10;
            }
        }
    }

    private int LongestTurn
    {
        get
        {
            switch (ScoreCounter.GetMultiplier())
            {
                case ScoreMultiplier.x2: return 18;
                case ScoreMultiplier.x3: return 16;
                default:
                    return 20;
            }
        }
    }
}
