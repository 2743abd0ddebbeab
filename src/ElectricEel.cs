/*
 * Animates the eel and answers geometry questions about its body. Each frame while moving, the
 * body points from EelBody are fed to a LineRenderer, and the fin and head follow them. The cached
 * points then serve the hit, centre and rotation queries that EelRing calls with positions
 * relative to this transform. A touch stops the eel, resets the multiplier and runs a flash
 * coroutine on both eel and ring. Movement resumes once the player is dragging again.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ElectricEel : MonoBehaviour
{
    public Transform eelBodyTransform;
    public Transform eelHead;
    public SpriteRenderer eelHeadRenderer;
    public GameObject electriefiedHead, flippers;
    public Transform eyeTarget;
    public Material normalMaterial, electrifiedMaterial;

    Transform mTransform;
    LineRenderer bodyRenderer;
    EelFin eelFin;
    EelBody eelBody;
    GooglyEyes eyes;

    Vector3 orgEelHeadPosition;
    Vector3[] bodyPoints;
    float eelSquareExtentsX;

    static ElectricEel instance = null;
    bool isMoving;
    
    private void Awake()
    {
        instance = this;
        mTransform = transform;
        bodyRenderer = eelBodyTransform.GetComponent<LineRenderer>();
        eelFin = GetComponentInChildren<EelFin>();
        eelBody = GetComponentInChildren<EelBody>();
        eyes = GetComponentInChildren<GooglyEyes>();
        orgEelHeadPosition = eelHead.localPosition;

        // This is half the width at the start of the body, squared, so that hit tests can compare
        // squared distances. For example, a width of 0.8 gives 0.16.
        eelSquareExtentsX = bodyRenderer.widthCurve.Evaluate(0);
        eelSquareExtentsX /= 2;
        eelSquareExtentsX *= eelSquareExtentsX;
    }

    void Start()
    {
        eelBody.Init();
        eyes.LookAtSpecificEyeTarget(eyeTarget);
        TimeBar.timeoutEvent += HandleTimeoutEvent;
    }

    public void HandleTimeoutEvent()
    {
        eelFin.Ripple(false);
    }

    public static ElectricEel Instance { get { return instance; } }

    public Transform Transform { get { return mTransform; } }

    public void StartMoving()
    {
        isMoving = true;
        // Tweens the eel to world position (0, 1.75, 0) over 5 seconds, easing out.
        mTransform.DOMove(Vector3.up * 1.75f, 5).SetEase(Ease.OutCirc);
    }

    public void OnWasTouched()
    {
        isMoving = false;
        eelFin.Ripple(false);
        Handheld.Vibrate();
        ScoreCounter.SetMultiplier(ScoreMultiplier.x1, false, MessagePosition.Mid);
        StartCoroutine(ElectrifyRoutine());
    }

    IEnumerator ElectrifyRoutine()
    {
        var flashInterval = 0.1f;
        var nrofFlashes = 5;
        // The counter runs from 5 down to 0, which gives six on/off cycles of 0.2 seconds each,
        // about 1.2 seconds in total.
        while (nrofFlashes >= 0)
        {
            Electrify(true);
            EelRing.Instance.Electrify(true);
            yield return new WaitForSeconds(flashInterval);

            Electrify(false);
            EelRing.Instance.Electrify(false);
            yield return new WaitForSeconds(flashInterval);

            nrofFlashes--;
        }

        // If the player is still dragging, movement resumes after half a second. Otherwise the
        // routine waits frame by frame until a drag starts.
        EelRing.Instance.StopElectrification();
        if(EelRing.Instance.IsDragging)
            yield return new WaitForSeconds(0.5f);
        else
            while (!EelRing.Instance.IsDragging)
                yield return null;

        if(MiniGameController.Current.GameIsRunning()) 
            eelFin.Ripple(true);

        // Movement is re-enabled even after the game ends. Update then clears it on its next
        // frame.
        isMoving = true;
    }

    void Electrify(bool electrify)
    {
        bodyRenderer.material = electrify ? electrifiedMaterial : normalMaterial;
        eelFin.Electrify(electrify);
        electriefiedHead.SetActive(electrify);
        eelHeadRenderer.enabled = !electrify;
        flippers.SetActive(!electrify);
    }

    void Update()
    {
        if(isMoving)
        {
            if(MiniGameController.Current.GameIsRunning())
            {
                eelBody.MoveBody(CurrentMoveSpeed);
                DrawBody();
            }
            else
                isMoving = false;
        }
    }

    float CurrentMoveSpeed
    {
        get
        {
            // The speed is 2 at the base multiplier, 2.7 at x2 and 3.7 at x3.
            float moveSpeed = 2;
            switch(ScoreCounter.GetMultiplier())
            {
                case ScoreMultiplier.x2: return moveSpeed * 1.35f;
                case ScoreMultiplier.x3: return moveSpeed * 1.85f;
                default:  return moveSpeed;
            }
        }
    }

    void DrawBody()
    {
        // The points are kept in bodyPoints because the hit and position queries below read the
        // ones drawn most recently.
        bodyPoints = eelBody.GetBodyPointsAtYAndBelow(0, 35);
        bodyRenderer.positionCount = bodyPoints.Length;
        bodyRenderer.SetPositions(bodyPoints);

        eelFin.SetPositionsAtDistanceFromHead(bodyPoints, 1f);

        AttachEelHeadToStartOfBody();
    }

    void AdjustTextureOffset(Vector3 distToNewStartPoint)
    {
        var offset = bodyRenderer.material.mainTextureOffset;
        offset.x += distToNewStartPoint.magnitude;
        bodyRenderer.material.mainTextureOffset = offset;
    }

    void AttachEelHeadToStartOfBody()
    {
        // The head's y eases toward the body start by a frame-time fraction, while x snaps to it
        // and z keeps the head's starting depth. At least two body points are needed for the
        // direction below.
        var newHeadPos = Vector3.Lerp(eelHead.localPosition, eelBodyTransform.localPosition + bodyPoints[0], Time.deltaTime);
        newHeadPos.x = bodyPoints[0].x;
        newHeadPos.z = orgEelHeadPosition.z;
        eelHead.localPosition = newHeadPos;

        // The head's up axis points from the second body point toward the first, and it turns at
        // most 5 degrees per frame.
        var dir = bodyPoints[0] - bodyPoints[1];
        var currentRot = eelHead.localRotation;
        var targetRot = Quaternion.LookRotation(Vector3.forward, dir);
        eelHead.localRotation = Quaternion.RotateTowards(currentRot, targetRot, 5);
    }

    public bool EelbodyContainsPoint(Vector3 point)
    {
        point = point.ZeroZValue();
        Vector3 pointBelow, pointAbove;

        if(GetBodyPointsBelowAndAbove(point, out pointBelow, out pointAbove))
        {
            var bodyDir = (pointAbove - pointBelow).ZeroZValue();
            var distToFacingLeg = (point - pointBelow).ZeroZValue();

            var closestPointOnLeg = pointBelow + Vector3.Project(distToFacingLeg, bodyDir.normalized);
            distToFacingLeg = (point - closestPointOnLeg).ZeroZValue();

            // The point is inside when its perpendicular distance to the bracketing segment is
            // within half the start width. For example, a segment from (0,0) to (0,1) and a point
            // at (0.3,0.5) give 0.09 ≤ 0.16. The start width is used for every segment.
            return distToFacingLeg.sqrMagnitude <= eelSquareExtentsX;
        }

        return false;
    }

    public Vector3 GetEelCenterPositionAt(Vector3 point)
    {
        point = point.ZeroZValue();
        Vector3 pointBelow, pointAbove;

        if(GetBodyPointsBelowAndAbove(point, out pointBelow, out pointAbove))
        {
            // Projects the point onto the bracketing segment and returns that spot in world space.
            // Outside the body's height range, it returns the first body point instead.
            var bodyDir = (pointBelow - pointAbove).ZeroZValue();
            var distToFacingLeg = (point - pointAbove).ZeroZValue();
            var closestPointOnCenter = pointAbove + Vector3.Project(distToFacingLeg, bodyDir.normalized);
            return mTransform.position + closestPointOnCenter;
        }
        else
            return mTransform.position + bodyPoints[0];
    }

    public Quaternion GetEelBodyRotationAt(Vector3 point)
    {
        Vector3 pointBelow, pointAbove;
        if(GetBodyPointsBelowAndAbove(point, out pointBelow, out pointAbove))
        {
            var dir = (pointAbove - pointBelow);
            return Quaternion.LookRotation(Vector3.forward, dir);
        }
        else
            return Quaternion.identity;
    }

    bool GetBodyPointsBelowAndAbove(Vector3 point, out Vector3 pointBelow, out Vector3 pointAbove)
    {
        pointBelow = Vector3.zero;
        pointAbove = Vector3.zero;

        // With three points or fewer, every query falls back to its default result.
        if(bodyPoints != null && bodyPoints.Length > 3)
        {
            for (int i = 0; i < bodyPoints.Length - 1; i++)
            {
                // The search expects the points ordered from highest y to lowest, and the first
                // segment whose y range holds the point wins. Points above the first or below the
                // last point find no segment.
                if(point.y <= bodyPoints[i].y && point.y >= bodyPoints[i+1].y)
                {
                    pointAbove = bodyPoints[i];
                    pointBelow = bodyPoints[i+1];
                    return true;
                }
            }
        }

        return false;
    }

    public bool IsMoving() { return isMoving; }

    private void OnDestroy()
    {
        instance = null;
        TimeBar.timeoutEvent -= HandleTimeoutEvent;
    }
}
