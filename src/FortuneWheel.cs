/*
 * Drives a wheel of 120 three-degree steps. SpinWheel starts a coroutine that speeds the wheel up
 * and then eases it to a stop on a step drawn from a seeded System.Random. When it stops, it
 * reports the slice and color under the arrow to SnakeWheelGameController.OnWheelStopped. While it
 * turns, each frame a point raycast at arrowTip finds the slice under the arrow and a color index.
 * Both are stored so slices can poll GetColorUnderArrowOfWheelSlice, and a tick sound plays
 * whenever either changes. Slices are looked up by their text in a dictionary built in Start, and
 * InitRandom must run before SpinWheel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FortuneWheel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the Instance property and every slice's Update read
    /// it.
    /// </summary>
    private static FortuneWheel instance = null;

    public Transform arrowTip;

    public Color circleNormalColor;
    public Color circleDarkColor;
    public Color symbolNormalColor;
    public Color symbolDarkColor;
    public Color sliceDarkColor;
    
    Transform mTransform;

    int nrofSteps;
    float angleStep;

    float rotationSpeed = 1f;
    float decelerationRate = .065f;

    FortuneWheelSlice wheelSliceUnderArrow;
    BetColor colorUnderArrow;

    Dictionary<string, FortuneWheelSlice> wheelSlices;
    WheelSoundPlayer soundPlayer;

    System.Random wheelRandom;

    private void Awake()
    {
        instance = this;
        mTransform = transform;

        nrofSteps = 120;
        // 120 steps give angleStep = -3 degrees; the negative sign keeps single steps and spins
        // turning the same way.
        angleStep = -360f / nrofSteps;

        soundPlayer = GetComponent<WheelSoundPlayer>();
    }

    void Start()
    {
        BuildWheelSliceDictionary();
    }
    public static FortuneWheel Instance { get { return instance; } }
    public void InitRandom()
    {
        // The same session seed yields the same sequence of stopping steps.
        wheelRandom = new System.Random(MiniGameController.Current.GetSessionRandomSeed());
    }
    private void Update()
    {
        // Pressing W turns the wheel by exactly one step.
        if (Input.GetKeyDown(KeyCode.W))
        {
            StepWheel();
        }
    }

    public void SpinWheel()
    {
        StartCoroutine(SpinWheelRoutine());
    }

    public void StepWheel()
    {
        mTransform.Rotate(Vector3.forward, angleStep);

        // eulerAngles.z lies in [0, 360), so absSteps lies in [0, 120); the rounded step count
        // modulo 6 gives an outer color, e.g. z = 51 gives 17 steps and 17 % 6 = 5.
        float absSteps = Mathf.Abs(mTransform.rotation.eulerAngles.z / angleStep);
        int outerColor = Mathf.RoundToInt(absSteps) % 6;
        Debug.Log(outerColor);

    }

    public void OnPlayerSelectedSymbol(string symbol)
    {
        // Fails if the symbol has no slice or if Start has not yet built the dictionary.
        wheelSlices[symbol].GreyOut(false);
        wheelSlices[symbol].HighlightSymbol(true);
    }

    public void OnPlayerDeselectedSymbol(string symbol)
    {
        // Guarded so a deselection before Start or for an unknown symbol is ignored.
        if (wheelSlices != null && wheelSlices.ContainsKey(symbol))
        {
            wheelSlices[symbol].GreyOut(true);
            wheelSlices[symbol].HighlightSymbol(false);
        }
    }

    public void ResetWheel()
    {
        // Clearing the slice under the arrow makes GetColorUnderArrowOfWheelSlice return None for
        // every slice until the next spin detects one.
        wheelSliceUnderArrow = null;
        colorUnderArrow = BetColor.None;

        foreach (var wheelSlice in wheelSlices)
        {
            wheelSlice.Value.Reset();
        }
    }

    public BetColor GetColorUnderArrowOfWheelSlice(FortuneWheelSlice slice)
    {
        // Only the slice under the arrow gets a color; every slice calls this from Update to drive
        // its color highlight.
        if (slice == wheelSliceUnderArrow)
        {
            return colorUnderArrow;
        }

        return BetColor.None;
    }

    IEnumerator SpinWheelRoutine()
    {
        // With rotationSpeed 1 and rate .065: 360 deg/s, deceleration 23.4 deg/s², stopping time
        // 360 / 23.4 ≈ 15.4 s, and stopping distance v²/2a ≈ 2769 degrees.
        float rotationSpeedDeg = rotationSpeed * 360f;
        float decelerationValue = rotationSpeedDeg * decelerationRate;
        float stoppingDistance = ((rotationSpeedDeg / 2f) * (rotationSpeedDeg / decelerationValue));
        float stoppingTime = rotationSpeedDeg / decelerationValue;
        float rot = 0f;

        // Next(0, 120) picks step 0 to 119, so endRotation runs from 0 to -357 degrees and
        // totalRotation lies two full negative turns past it.
        int stepsInEndRotation = wheelRandom.Next(0, nrofSteps);
        float endRotation = stepsInEndRotation * angleStep;
        float totalRotation = - 720f + endRotation; 

        // Braking begins stoppingDistance before totalRotation, so the braking curve ends exactly
        // at totalRotation, which equals endRotation modulo 360.
        float startDecelerationAtRotation = totalRotation + stoppingDistance;

        float currentRotationSpeed = 0f;
        bool accelerate = true;
        bool decelerate = false;


        while (!decelerate)
        {
            // Clamping first keeps the speed within 0..rotationSpeed even after the acceleration
            // step overshoots.
            currentRotationSpeed = Mathf.Clamp(currentRotationSpeed, 0f, rotationSpeed);
            float rotationStep = -360f * Time.deltaTime * currentRotationSpeed;
            mTransform.Rotate(Vector3.forward, rotationStep);
            rot += rotationStep;

            if (accelerate)
            {
                // Speed rises by rotationSpeed per second, so full speed is reached after about
                // one second.
                currentRotationSpeed += rotationSpeed * Time.deltaTime;
                accelerate = currentRotationSpeed < rotationSpeed;
            }
            else
            {
                // With the default values the threshold is positive (about 2049 + endRotation)
                // while rot only decreases, so this turns true on the first frame after
                // acceleration ends.
                decelerate = rot <= startDecelerationAtRotation;
            }

            HighLightColorUnderArrow();

            yield return null;
        }

        // slow down wheel

        SnakeWheelCameraManager.ZoomIn(stoppingTime);

        float t = 0f;

        while (t < stoppingTime)
        {
            t += Time.deltaTime;
            t = Mathf.Clamp(t, 0f, stoppingTime);
            // Displacement follows v·t − a·t²/2; at t = stoppingTime it equals stoppingDistance,
            // so the absolute rotation set here lands on totalRotation. Clamping t keeps the last
            // frame from overshooting.
            float displacement = (rotationSpeedDeg * t) + (0.5f * -decelerationValue * (t * t));
            mTransform.rotation = Quaternion.Euler(0f, 0f, startDecelerationAtRotation - displacement);

            HighLightColorUnderArrow();

            yield return null;
        }

        // Called once, after the braking loop has placed the wheel on its final step.
        ReportResult();
    }

    

    void ReportResult()
    {
        float absSteps = Mathf.Abs(mTransform.rotation.eulerAngles.z / angleStep);
        // Splits the step count into groups of six and rounds the remainder, e.g. z = 57.5 gives
        // 19.17 steps, outerIndex 3, remainder 1.17, innerIndex 1.
        int outerIndex = Mathf.FloorToInt(absSteps / 6f);
        float remainder = absSteps - (6f * outerIndex);
        int innerIndex = Mathf.RoundToInt(remainder);

        Debug.Log("color value " + innerIndex);

        // A Raycast with a zero direction tests only the point at the arrow tip, so it returns the
        // slice collider lying there; if it misses, no result is reported.
        RaycastHit2D hit = Physics2D.Raycast(arrowTip.position, Vector2.zero);

        if(hit.collider != null)
        {
            string symbol = hit.collider.gameObject.GetComponent<FortuneWheelSlice>().GetText();
            SnakeWheelGameController.OnWheelStopped(symbol, BettingColor.GetBetColor2(innerIndex));
        }
    }

    void HighLightColorUnderArrow()
    {
        float absSteps = Mathf.Abs(mTransform.rotation.eulerAngles.z / angleStep);
        int outerIndex = Mathf.FloorToInt(absSteps / 6f);
        float remainder = absSteps - (6f * outerIndex);
        int innerIndex = Mathf.RoundToInt(remainder);

        RaycastHit2D hit = Physics2D.Raycast(arrowTip.position, Vector2.zero);

        if (hit.collider != null)
        {
            wheelSliceUnderArrow = hit.collider.gameObject.GetComponent<FortuneWheelSlice>();
            colorUnderArrow = BettingColor.GetBetColor2(innerIndex);

            // The tick plays only when the slice or color changes, and WheelSoundPlayer further
            // limits ticks to one per 0.1 s.
            if (lastWheelSliceUnderArrow != wheelSliceUnderArrow || lastColorUnderArrow != colorUnderArrow)
            {
                soundPlayer.PlaySingleWheelSound();
                lastWheelSliceUnderArrow = wheelSliceUnderArrow;
                lastColorUnderArrow = colorUnderArrow;
            }
        }
    }

    /// <summary>
    /// The slice and color that last triggered a tick; they are not reset between spins.
    /// </summary>
    FortuneWheelSlice lastWheelSliceUnderArrow;
    BetColor lastColorUnderArrow;

    void BuildWheelSliceDictionary()
    {
        wheelSlices = new Dictionary<string, FortuneWheelSlice>();

        FortuneWheelSlice[] slices = GetComponentsInChildren<FortuneWheelSlice>();

        for (int i = 0; i < slices.Length; i++)
        {
            // Keyed by slice text; Dictionary.Add throws ArgumentException if two slices show the
            // same text.
            wheelSlices.Add(slices[i].GetText(), slices[i]);
        }
    }

    void OnDestroy()
    {
        instance = null;
    }
}
