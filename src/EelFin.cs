/*
 * Draws an eel's fin as a LineRenderer along spine points and mirrors it onto a shadow
 * LineRenderer on the first child. Spine points can be cut to start at a distance from the head,
 * capped at 30, and doubled with midpoints. While ripple is on, each Update rebuilds the width
 * curve so alternating wide and narrow bands slide along the fin at a rate set by rippleSpeed.
 */
using System.Collections.Generic;
using UnityEngine;

public class EelFin : MonoBehaviour
{
    private LineRenderer line;
    private LineRenderer shadowLine;
    private float ripplePosition;
    private float firstKeyTVal;
    private float rippleSpeed = 2f;
    private bool ripple = true;
    private float maxWidth = .8f;
    private float minWidth = .5f;
    private bool evenKeysMoveTowardsMaxWidth = true;
    private bool moveFromMinToMaxWidth = true;

    void Awake()
    {
        line = GetComponent<LineRenderer>();
        // Position and width changes are copied to this shadow line, but Electrify hides only the
        // main line.
        shadowLine = transform.GetChild(0).GetComponent<LineRenderer>();
    }

    public void SetRippleSpeed( float speed)
    {
        rippleSpeed = speed;
    }

    public void SetPositions(Vector3[] eelSpine)
    {
        line.positionCount = eelSpine.Length;
        line.SetPositions(eelSpine);
    }

    public void SetPositionsAtDistanceFromHead(Vector3[] eelSpine, float distFromHead )
    {
        List<Vector3> bodyPointInterval = new List<Vector3>();

        Vector3 normal = Vector3.zero;
        float walkedDist = 0f;
        for (int i = 0; i < eelSpine.Length; i++)
        {
            //If bodyPointInterval has no points, find the first
            if (bodyPointInterval.Count == 0 )
            {
                //Found normal
                normal = eelSpine[i+1] - eelSpine[i];
                //If first normal is longer than distFromHead, find point at distance
                if (walkedDist + normal.magnitude >= distFromHead)
                {
                    // Segment lengths add up until distFromHead falls inside one. With 0.25-long
                    // segments and distFromHead 0.6, segment 2 gives (0.6-0.5)/0.25 = 0.4 of the
                    // way along. The spine must reach past distFromHead, because eelSpine[i+1] is
                    // read on every step until then.
                    float normalizedDist = (distFromHead - walkedDist) / normal.magnitude;
                    bodyPointInterval.Add(eelSpine[i] + normal * normalizedDist);
                }
                else
                {
                    walkedDist += normal.magnitude;
                }
            }

            //bodyPointInterval has its first point at distFromHead
            else
            {
                // The remaining spine points follow unchanged, starting with the end of the cut
                // segment.
                bodyPointInterval.Add(eelSpine[i]);
            }

            if (bodyPointInterval.Count == 30)
            {
                break;
            }
        }

        SetTwiceAsManyPositions(bodyPointInterval.ToArray());
    }

    //Double number of positions but maintain an arc
    public void SetTwiceAsManyPositions(Vector3[] eelSpine)
    {
        line.positionCount = eelSpine.Length * 2;
        shadowLine.positionCount = line.positionCount;

        Vector3[] positions = new Vector3[eelSpine.Length * 2];

        for( int i = 0; i < eelSpine.Length; i++)
        {
            // Each point is followed by the midpoint to the next, so 3 points become p0, mid, p1,
            // mid, p2, p2; the last point repeats because it has no next.
            positions[i*2] = eelSpine[i];
            positions[(i * 2) + 1] = eelSpine[i];

            //Avoid index out of bounds at last one
            if (i < eelSpine.Length - 1)
            {
                positions[(i*2) + 1] += ( eelSpine[i + 1] - eelSpine[i] ) * 0.5f;
            }
        }

        line.SetPositions(positions);
        shadowLine.SetPositions(positions);
    }

    public void Electrify(bool electrify)
    {
        line.enabled = !electrify;
    }

    public void Ripple(bool ripple)
    {
        this.ripple = ripple;
    }

    void Update()
    {
        if (ripple)
        {
            AnimateKeyFrameTimes();
        }
    }

    //Make width of eel fin grow and shrink to make eel move a bit more snakelike
    private void AnimateKeyFrameValues()
    {
        // Each wrap of the phase swaps which keys grow and which shrink, so even and odd keys
        // always move opposite ways; key times stay as they are.
        ripplePosition += Time.deltaTime * rippleSpeed;
        if (ripplePosition > 1f)
        {
            ripplePosition--;
            evenKeysMoveTowardsMaxWidth = !evenKeysMoveTowardsMaxWidth;
        }

        float evenKeyWidth = evenKeysMoveTowardsMaxWidth ?
            Mathf.Lerp(minWidth, maxWidth, ripplePosition) : Mathf.Lerp(maxWidth, minWidth, ripplePosition);

        float oddKeyWidth = evenKeysMoveTowardsMaxWidth ?
            Mathf.Lerp(maxWidth, minWidth, ripplePosition) : Mathf.Lerp(minWidth, maxWidth, ripplePosition);

        Keyframe[] frames = line.widthCurve.keys;
        for (int i = 0; i < frames.Length; i++)
        {
            if (i % 2 == 0)
            {
                frames[i].value = evenKeyWidth;
            }
            else
            {
                frames[i].value = oddKeyWidth;
            }
        }

        line.widthCurve = new AnimationCurve(frames);
    }

    //Make width increase distance from head to tail while weidths erratically increase and decrease
    private void AnimateKeyFrameTimes()
    {
        List<Keyframe> frames = new List<Keyframe>();

        //Create new key points, all but first frame needs to be deterministic
        float tKeyval = 0.09f;
        // The key at 0 blends by firstKeyTVal, so it reaches the next key's width just as that key
        // slides to time 0.
        float intendedWidth = moveFromMinToMaxWidth ?
            Mathf.Lerp(minWidth, maxWidth, firstKeyTVal) : Mathf.Lerp(maxWidth, minWidth, firstKeyTVal);

        //Every even key must be min width, every uneven must be max width 
        frames.Add(new Keyframe(0, intendedWidth));

        // Keys every 0.09 shift toward time 0 by firstKeyTVal×0.09 and alternate widths. At
        // firstKeyTVal 0.5 with moveFromMinToMaxWidth true, key 0 is 0.65, then 0.045 is 0.8,
        // 0.135 is 0.5, and so on up to 1.
        float keyFrameTimeVal = tKeyval - Mathf.Lerp(0, tKeyval, firstKeyTVal);
        bool useMinWidth = moveFromMinToMaxWidth ? false : true;
        while (keyFrameTimeVal <= 1f)
        {
            intendedWidth = useMinWidth ? minWidth : maxWidth;
            frames.Add(new Keyframe(keyFrameTimeVal, intendedWidth));
            keyFrameTimeVal += tKeyval;
            useMinWidth = !useMinWidth;
        }

        line.widthCurve = new AnimationCurve(frames.ToArray());
        shadowLine.widthCurve = new AnimationCurve(frames.ToArray());
        firstKeyTVal += rippleSpeed * Time.deltaTime;

        // With rippleSpeed 2 this wraps every 0.5 s, and flipping the direction keeps the bands
        // continuous across the wrap.
        if (firstKeyTVal > 1f)
        {
            firstKeyTVal--;
            moveFromMinToMaxWidth = !moveFromMinToMaxWidth;
        }
    }
}
