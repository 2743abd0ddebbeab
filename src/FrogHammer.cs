/*
 * Turns a drag gesture into a hammer swing whose strength drives the catapult. A drag can start
 * only while the game runs, the catapult is loaded and the previous swing has reset. Dragging
 * rotates the hammer between rest (0°) and full wind-up (-25°), and the power meter shows the
 * force that angle would give. The hit fires when a fast downward swing is detected mid-drag, or
 * when the drag ends. HitHammer then animates the strike, shakes the camera and pushes the
 * catapult button at impact. The catapult's reset later calls Reset, which rotates the hammer back
 * and allows the next drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class FrogHammer : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public static FrogHammer instance = null;
    public GameObject hammerHead;
    private TrailRendererHelper trailHandler;
    private FrogHammerPowerMeter forceMeter;

    private bool canBeginDrag = true;
    /// <summary>
    /// Only events from the pointer that started the drag move the hammer; events from other
    /// pointers are ignored.
    /// </summary>
    private int dragPointerID = -1;
    private bool isDragging = false;
    private Vector3 lastPointerWorldPos;
    private float lastTotalAngle;
    private bool isDraggingDown;
    private float angleAtStartOfHit;
    private float timeAtStartOfHit;
    private float timeOfLastInput;
    /// <summary>
    /// Accumulated rotation, kept within [minAngle, 0]: 0 is rest, and minAngle is full wind-up,
    /// which gives force 1.
    /// </summary>
    private float totalAngle;
    private float hammerHitForce;
    private float hammerHitSpeed;

    private float minAngle = -25f;
    /// <summary>
    /// Force values that GetHitForce pulls a final hit towards.
    /// </summary>
    private float[] perfectForceSteps = new float[] { 0f, 0.25f, 0.55f, 0.8f, 1f };
    /// <summary>
    /// In degrees per second. A downward swing faster than this counts as a hit, and a released
    /// drag strikes at this speed.
    /// </summary>
    private float defaultHammerHitSpeed = 150f;

    private Transform mTransform;
    private Vector3 defaultPosition;
    private Vector3 defaltHammerHeadPosition;
    private Vector3 mainCameraPos;
    private Sequence hitSequence;

    private void Awake()
    {
        instance =  this;
        mTransform = transform.GetChild(0);
        trailHandler = GetComponentInChildren<TrailRendererHelper>();
        forceMeter = GetComponentInChildren<FrogHammerPowerMeter>();
        defaultPosition = mTransform.position;
        defaltHammerHeadPosition = hammerHead.transform.position;
        mainCameraPos = Camera.main.transform.position;
    }

    private void Start()
    {
        forceMeter.SetExtremeAngles(2f, minAngle);
        TimeBar.timeoutEvent += HandleTimeOutEvent;
    }

    /// <summary>
    /// When time runs out mid-wind-up, the meter is cleared and the hammer returned to rest; a
    /// strike that is already playing is left to finish.
    /// </summary>
    public void HandleTimeOutEvent()
    {
        if (hitSequence != null && hitSequence.IsPlaying())
        {
            return;
        }
        forceMeter.DrawMeter(0f);
        Reset();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (MiniGameController.Current.GameIsRunning() && 
            canBeginDrag && 
            !isDragging && 
            FrogCatapult.IsLoaded())
        {
            // Stays false until the return tween in Reset completes, so a new drag cannot start
            // during a swing.
            canBeginDrag = false;
            isDragging = true;
            isDraggingDown = false;
            totalAngle = 0f;
            lastTotalAngle = 0f;
            dragPointerID = eventData.pointerId;
            lastPointerWorldPos = GetPointerWorldPosition(eventData.position);
            trailHandler.EnableTrail(false);
            timeOfLastInput = Time.time;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (MiniGameController.Current.GameIsRunning() && 
            isDragging && 
            eventData.pointerId == dragPointerID)
        {
            Vector3 pointerWorldPos = GetPointerWorldPosition(eventData.position);
            RotateHammer(pointerWorldPos);

            if (HasBegunHit())
            {
                // Force comes from the angle where the downward swing began, which is how far the
                // hammer was wound up, not where it is now.
                hammerHitForce = GetHitForce(angleAtStartOfHit, true);
                EndDrag();
            }
            else
            {
                // Position, angle and time advance only while no hit has begun, so the next
                // frame's change is measured from here.
                lastPointerWorldPos = pointerWorldPos;
                lastTotalAngle = totalAngle;
                timeOfLastInput = Time.time;
            }

            trailHandler.EnableTrail(isDraggingDown);
            forceMeter.DrawMeter(GetHitForce(totalAngle, false));
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (MiniGameController.Current.GameIsRunning() &&
            isDragging &&
            eventData.pointerId == dragPointerID)
        {
            // A released drag strikes at the default speed; from -25° the strike takes 25 / 150 ≈
            // 0.17 s.
            hammerHitSpeed = defaultHammerHitSpeed;
            hammerHitForce = GetHitForce(totalAngle, true);
            EndDrag();
        }
    }

    private void EndDrag()
    {
        isDragging = false;
        HitHammer();
        forceMeter.DrawMeter(0f);
    }

    private Vector3 GetPointerWorldPosition(Vector3 pointerPosition)
    {
        // Sets the depth to the z distance between the camera and the hammer, so the screen point
        // is projected onto the plane the hammer moves in.
        pointerPosition.z = defaultPosition.z - mainCameraPos.z;
        return Camera.main.ScreenToWorldPoint(pointerPosition);
    }

    private bool HasBegunHit()
    {
        // True only when the previous drag event came approximately one frame ago; a gap in drag
        // events cancels a downward swing.
        bool inputDidUpdateLastFrame = Mathf.Approximately(Time.time - Time.deltaTime, timeOfLastInput);
        float angleDelta = lastTotalAngle - totalAngle;
        // A rise in totalAngle towards 0 starts a downward swing and records its start time and
        // start angle.
        if (!isDraggingDown && angleDelta < 0f)
        {
            isDraggingDown = true;
            timeAtStartOfHit = Time.time;
            angleAtStartOfHit = totalAngle;
            return false;
        }
        else if (angleDelta > 0f || !inputDidUpdateLastFrame)
        {
            isDraggingDown = false;
            return false;
        }
        if (isDraggingDown)
        {
            float angleDeltaSinceLastInput = totalAngle - angleAtStartOfHit;
            // Degrees per second since the swing began. Going from -20° to -5° in 0.08 s gives
            // 187.5, which is above 150, so the hit fires. Reaching 0° fires the hit at any speed.
            hammerHitSpeed = angleDeltaSinceLastInput / (Time.time - timeAtStartOfHit);
            return hammerHitSpeed > defaultHammerHitSpeed || Mathf.Approximately(totalAngle, 0f);
        }
        return false;
    }

    private void RotateHammer(Vector3 pointerWorldPos)
    {
        Vector3 distanceToPointer = pointerWorldPos - lastPointerWorldPos;

        // Horizontal distance from the pivot to the hammer head's starting position. The pointer's
        // vertical movement over this arm gives the rotation through atan.
        float leverArm = defaltHammerHeadPosition.x - mTransform.position.x;
        float angle = Mathf.Atan(distanceToPointer.y / leverArm) * Mathf.Rad2Deg;

        float angleCheck = totalAngle + angle;
        // Clamps the step so totalAngle never passes 0 or minAngle; for example, at -24° a step of
        // -3° is cut to -1°.
        if (angleCheck > 0f)
        {
            angle = 0f - totalAngle;
        }
        // modified angle < minAngle
        else if (angleCheck < minAngle)
        {
            angle = minAngle - totalAngle;
        }
        totalAngle += angle;
        mTransform.Rotate(Vector3.forward, angle);
    }

    private void HitHammer()
    {
        AudioCollection.PlayRandomSoundFromCollection( "HammerHits", 1f );

        // Time to rotate from the current angle back to rest at the swing speed; at 0° the hammer
        // snaps there instantly.
        float hitDuration = Mathf.Approximately(totalAngle, 0f) ? 0f : Mathf.Abs(totalAngle / hammerHitSpeed);
        hitSequence = DOTween.Sequence();

        if (hitDuration > 0f)
        {
            hitSequence.Append(mTransform
                .DORotate(Vector3.forward * 2f, hitDuration)
                .SetEase(Ease.Linear));
        }
        else
        {
            mTransform.Rotate(Vector3.forward * 2f);
        }
        // Harder hits shake longer: 0.5 s at force 0 and 1 s at force 1.
        float shakeDuration = 0.5f + hammerHitForce * 0.5f;
        hitSequence.Append(Camera.main.transform.DOShakePosition(
            shakeDuration, 
            GetScreenShakeStrength(hammerHitForce), 
            10, 90f, false, true));
        // The button is pushed when the strike finishes its rotation, while the shake is still
        // running.
        hitSequence.InsertCallback(hitDuration, delegate { FrogCatapult.PushButton(hammerHitForce); });
        hitSequence.Play();
    }

    private float GetHitForce(float fromAngle, bool adjustTowardsClosestForceStep = true)
    {
        // Maps the angle to the range 0 to 1: -25° gives 1 and -15° gives 0.6.
        float hitForce = fromAngle / minAngle;
        if (adjustTowardsClosestForceStep)
        {
            float approxVal = 2f;
            for (int i = 0; i < perfectForceSteps.Length; i++)
            {
                float diff = perfectForceSteps[i] - hitForce;
                // Keeps the signed gap to the nearest step; when two gaps are equal, the earlier
                // step wins.
                if (Mathf.Abs(diff) < Mathf.Abs(approxVal))
                {
                    approxVal = diff;
                }
            }
            float modifier = 0.75f;
            // Moves 75% of the way to that step: 0.6 is 0.05 above 0.55, so the result is 0.6 -
            // 0.0375 = 0.5625.
            return hitForce + modifier * approxVal;
        }
        return hitForce;
    }

    private Vector3 GetScreenShakeStrength(float hitForce)
    {
        Vector3 baseMagnitude = new Vector3(1.5f, 1.5f, 0f); 
        // The fourth power keeps weak hits almost still: force 1 gives 0.75 per axis and force 0.5
        // gives about 0.047.
        return 0.5f * hitForce * hitForce * hitForce * hitForce * baseMagnitude;
    }

    public static void Reset()
    {
        if (instance != null)
        {
            instance.mTransform.DORotate(new Vector3(), 0.25f)
            .OnComplete(delegate { instance.canBeginDrag = true; });
        }
    }

    private void OnDestroy()
    {
        instance = null;
        TimeBar.timeoutEvent -= HandleTimeOutEvent;
    }
}
