/*
 * Lets the player drag the jaw to chew the current hot dog. In the Chew state, pushing the jaw to
 * its top limit chews once, and the jaw must come back down past readyToChewYValue before it can
 * chew again. Drop ends a drag: from Chew the eater waits swallowDelay and then digests; from any
 * other state it burps. A time-out from TimeBar forces a drop. The subscription is removed in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Jaw : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Eater eater;
    public Transform jawTransform;
    public Rigidbody2D mRigidbody;
    public Vector2 direction = Vector2.zero;
    public BoxCollider2D mJawBox;
    public HotDogSounds audioLib;
    public HotDog currentHotDog;
    public bool dragged;
    private Vector3 touchOffset;
    private bool readyToChew = true;
    private bool waitingToSwallow;
    private float timer;
    private float readyToChewYValue
    {
        // 0.35 + (-1.15 × 0.7) = -0.455. A chew fires at y ≥ 0.35 and is re-armed at y ≤ -0.455.
        get { return HotDogValues.jawYDownBoundary + (HotDogValues.jawYUpBoundary * 0.7f); }
    }
    void Start(){
        TimeBar.timeoutEvent += HandleTimeOutEvent;
    }
    public void HandleTimeOutEvent(){
        if (this.dragged){
            this.Drop();
        }
    }
    void Update()
    {
        if (waitingToSwallow)
        {
            // After 0.25 s in the Wait state, the eater moves to Digest.
            timer += Time.deltaTime;
            if (timer >= HotDogValues.swallowDelay)
            {
                timer = 0;
                eater.state = Eater.State.Digest;
                waitingToSwallow = false;
            }
        }
    }
    /// <summary>
    /// Moves toward the up or down pose at 12.25 units/s and keeps the rigidbody in step; a zero
    /// direction does nothing.
    /// </summary>
    public void MoveJaw()
    {
        if (direction == Vector2.up)
        {
            jawTransform.localPosition = Vector3.MoveTowards(jawTransform.localPosition, HotDogValues.jawUpPosition, HotDogValues.jawSpeed * Time.deltaTime);
            mRigidbody.MovePosition(jawTransform.position);
        }
        else if (direction == Vector2.down)
        {
            jawTransform.localPosition = Vector3.MoveTowards(jawTransform.localPosition, HotDogValues.jawDownPosition, HotDogValues.jawSpeed * Time.deltaTime);
            mRigidbody.MovePosition(jawTransform.position);
        }
    }
    public bool IsJawInPosition(Vector2 position)
    {
        if (position == Vector2.up && jawTransform.localPosition == HotDogValues.jawUpPosition)
            return true;
        // The down check passes at the exact pose or at any local x ≤ jawOpenYValue (-8);
        // jawDownPosition's x of -8.35 passes both ways.
        if (position == Vector2.down && jawTransform.localPosition.x <= HotDogValues.jawOpenYValue || position == Vector2.down && jawTransform.localPosition == HotDogValues.jawDownPosition)
            return true;
        return false;
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Drags are refused while digesting, swallowing, burping or waiting out the swallow delay.
        if (MiniGameController.Current.GameIsRunning() && eater.state != Eater.State.Digest && eater.state != Eater.State.Swallow && eater.state != Eater.State.Burp && !waitingToSwallow)
        {
            // The grab offset keeps the jaw from jumping to the touch point.
            this.touchOffset = jawTransform.position - Camera.main.ScreenToWorldPoint(eventData.position);
            this.dragged = true;
        }
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (dragged && MiniGameController.Current.GameIsRunning())
        {
            Vector3 movement = Camera.main.ScreenToWorldPoint(eventData.position) + touchOffset;
            if (eater.state == Eater.State.Chew)
            {
                if (PlayerPrefs.GetInt(PlayerPrefsHelper.seenHotDogInstructions) == PlayerPrefsHelper.seenHotDogInstructionsValue)
                {
                    // Incrementing the flag ends the equality checks that show the tutorial
                    // elsewhere.
                    PlayerPrefs.SetInt(PlayerPrefsHelper.seenHotDogInstructions, PlayerPrefsHelper.seenHotDogInstructionsValue + 1);
                    eater.instructionHand.Stop();
                }
                // The test uses the unclamped position, so a finger past the limit still chews.
                if (movement.y >= HotDogValues.jawYDownBoundary && readyToChew)
                {
                    currentHotDog.Chew();
                    readyToChew = false;
                }
                else if (movement.y <= this.readyToChewYValue && !readyToChew)
                {
                    readyToChew = true;
                }
            }
            movement.x = Mathf.Max(movement.x, HotDogValues.jawXLeftBoundary);
            movement.x = Mathf.Min(movement.x, HotDogValues.jawXRightBoundary);
            movement.y = Mathf.Max(movement.y, HotDogValues.jawYUpBoundary);
            movement.y = Mathf.Min(movement.y, HotDogValues.jawYDownBoundary);
            // The rigidbody and transform are both set so that physics and the drawn jaw match.
            mRigidbody.MovePosition(movement);
            jawTransform.position = movement;
        }
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if (dragged && MiniGameController.Current.GameIsRunning())
        {
            Drop();
        }
    }
    public void Drop()
    {
        // Only a drop while chewing leads to swallowing; any other drop makes the eater burp.
        if (eater.state == Eater.State.Chew)
        {
            eater.state = Eater.State.Wait;
            waitingToSwallow = true;
            timer = 0;
        }
        else
        {
            eater.state = Eater.State.Burp;
        }
        dragged = false;
    }

    void OnDestroy(){
        TimeBar.timeoutEvent -= this.HandleTimeOutEvent;
    }
}
