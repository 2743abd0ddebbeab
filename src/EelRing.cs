/*
 * Lets the player drag a ring group that stays threaded around the moving eel's body. Each drag
 * step is held within one unit of the body's centre line and no higher than y 0.5. Every frame the
 * ring turns toward the local body direction. While the eel moves, the ring is shocked when its
 * centre lies off the body and one of its edges lies on it. ElectricEel then flashes the ring
 * through Electrify and ends the shock with StopElectrification. Alongside this, a score ticker
 * runs while the eel moves, and the score multiplier rises after each ten seconds without a shock.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EelRing : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public Transform moveGroup;
    public Transform ringCenter;
    public Transform[] ringEdges;
    public GameObject[] flashes;
    public Sprite[] altRingSprites, normalRingSprites;
    public SpriteRenderer[] ringSpriteRenderers;
    public GameObject electrifiedBg;
    RingBearerCrab crab;

    /// <summary>
    /// This is the pointer that started the drag. Events from any other touch are ignored until
    /// that drag ends.
    /// </summary>
    int fingerId;
    bool isDragging, isElectrified;

    static EelRing instance = null;

    EndlessScoreTicker scoreTicker;
    float elapsedTimeWithoutIncident;
    float increaseMultiplierAfterSeconds = 10;
    string electricShockAudioCollection = "ElectricShock";

    private void Awake()
    {
        instance = this;
        crab = GetComponentInChildren<RingBearerCrab>();
    }

    public static EelRing Instance { get { return instance; } }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!isDragging && MiniGameController.Current.GameIsRunning())
        {
            isDragging = true;
            fingerId = eventData.pointerId;
            lastWorldPos = Camera.main.ScreenToWorldPoint(eventData.position);
        }
    }

    Vector3 lastWorldPos;

    public void OnDrag(PointerEventData eventData)
    {
        if (isDragging && eventData.pointerId == fingerId && MiniGameController.Current.GameIsRunning())
        {
            var newWorldPos = Camera.main.ScreenToWorldPoint(eventData.position);
            // While the ring is shocked, it does not move. lastWorldPos is still updated below, so
            // the ring does not jump by the accumulated motion once the shock ends.
            if(!isElectrified)
            {
                crab.Walk(true);
                var distNow = newWorldPos - lastWorldPos;
                var newPos = moveGroup.localPosition + distNow;

                // The query takes a point relative to the eel's transform and returns a world
                // position on the body's centre line.
                var newCenter = ElectricEel.Instance.GetEelCenterPositionAt(newPos - ElectricEel.Instance.Transform.position);
                var newCenterFrom = newPos - newCenter;

                // A step that would leave the ring more than one unit from the centre line is
                // replaced by the point one unit away in the same direction. For example, a centre
                // at (0,0) and a target of (3,0) give (1,0).
                if(newCenterFrom.magnitude <= 1)
                    moveGroup.localPosition += distNow;
                else
                    moveGroup.localPosition = newCenter + newCenterFrom.normalized;

                if(moveGroup.localPosition.y > 0.5f)
                    moveGroup.localPosition = new Vector3(moveGroup.localPosition.x, 0.5f, moveGroup.localPosition.z);
            }
            lastWorldPos = newWorldPos;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if(isDragging && eventData.pointerId == fingerId)
        {
            isDragging = false;
            crab.Walk(false);
        }
    }

    public bool IsDragging { get { return isDragging; } }

    private void Update()
    {
        if(!isElectrified)
        {
            var centerDist = ringCenter.position - ElectricEel.Instance.Transform.position;
            // The ring turns at most 5 degrees per frame toward the body's direction at the ring's
            // height.
            moveGroup.rotation = Quaternion.RotateTowards(moveGroup.rotation, ElectricEel.Instance.GetEelBodyRotationAt(centerDist), 5);

            if(ElectricEel.Instance.IsMoving() && MiniGameController.Current.GameIsRunning())
            {
                var collidingSide = -1;
                // Edges are tested only when the centre is off the body. The first edge that lies
                // inside the body is taken as the colliding side.
                if(!ElectricEel.Instance.EelbodyContainsPoint(centerDist))
                {
                    for (var i = 0; i < ringEdges.Length; i++)
                    {
                        centerDist = ringEdges[i].position - ElectricEel.Instance.Transform.position;
                        if(ElectricEel.Instance.EelbodyContainsPoint(centerDist))
                        {
                            collidingSide = i;
                            break;
                        }
                    }
                }

                if(collidingSide >= 0) 
                    OnTouchedEel(collidingSide);
            }
        }

        ManageScoreTicker();
    }

    void OnTouchedEel(int collidingRingSide)
    {
        AudioCollection.PlaySoundFromCollection(electricShockAudioCollection, 0, 1f);
        AudioCollection.PlaySoundFromCollection(electricShockAudioCollection, 1, 1f);

        isElectrified = true;
        ElectricEel.Instance.OnWasTouched();

        // Only edges 0 and 1 light a flash. Any other edge index shocks the ring with both flashes
        // off.
        bool leftSide = collidingRingSide == 0 ? true : false;
        bool rightSide = collidingRingSide == 1 ? true : false;
        flashes[0].SetActive(leftSide);
        flashes[1].SetActive(rightSide);
        crab.Walk(false);
    }

    public void StopElectrification()
    {
        // Moves the whole group by the offset from the ring centre to the nearest centre-line
        // point, so the ring is back on the body when it is released. The crab resumes walking
        // only if the drag is still held.
        var newCenter = ElectricEel.Instance.GetEelCenterPositionAt(ringCenter.position - ElectricEel.Instance.Transform.position);
        var moveCenter = newCenter - ringCenter.position;
        moveGroup.localPosition += moveCenter;
        flashes[0].SetActive(false);
        flashes[1].SetActive(false);
        isElectrified = false;

        if (MiniGameController.Current.GameIsRunning())
            crab.Walk(isDragging);
    }

    public void Electrify(bool electrify)
    {
        // The sprite arrays are read by the renderer index, so each must be at least as long as
        // ringSpriteRenderers.
        for (int i = 0; i < ringSpriteRenderers.Length; i++)
            ringSpriteRenderers[i].sprite = electrify ? altRingSprites[i] : normalRingSprites[i];

        crab.Electrify(electrify);
        electrifiedBg.SetActive(electrify);
    }

    void ManageScoreTicker()
    {
        // The ticker sits one unit right and one unit up from edge 1, along that edge's own axes.
        var pos = ringEdges[1].position + ringEdges[1].right + ringEdges[1].up;
        if(ElectricEel.Instance.IsMoving() && scoreTicker == null)
        {
            if(MiniGameController.Current.GameIsRunning())
            {
                scoreTicker = EndlessScoreTicker.Create(10, MultiplierHandling.UpdateWhenMultiplierChanges, pos, true);
                // This cancels the deltaTime added further down in the same frame, so the frame
                // that creates the ticker does not count toward the multiplier.
                elapsedTimeWithoutIncident -= Time.deltaTime;
            }
        }
        else if(scoreTicker != null)
        {
            // A stopped eel, for example after a shock, ends the ticker and resets the timer. Each
            // multiplier increase therefore needs ten uninterrupted seconds.
            if(!ElectricEel.Instance.IsMoving() || !MiniGameController.Current.GameIsRunning())
            {
                scoreTicker.StopCounting(true);
                scoreTicker = null;
                elapsedTimeWithoutIncident = 0;
            }
        }

        if(scoreTicker != null)
        {
            scoreTicker.SetPosition(pos);
            elapsedTimeWithoutIncident += Time.deltaTime;
            if(elapsedTimeWithoutIncident >= increaseMultiplierAfterSeconds)
            {
                ScoreCounter.IncreaseMultiplier(true, MessagePosition.High);
                // Subtracting rather than zeroing keeps any overshoot. Reaching 10.02 seconds
                // raises the multiplier and carries 0.02 seconds forward.
                elapsedTimeWithoutIncident -= increaseMultiplierAfterSeconds;
            }
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
