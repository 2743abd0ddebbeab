/*
 * Turns screen touches into rabbit flight. A press starts a jump when the rabbit is standing or
 * sliding, and a release or a time-out lands it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TurtleTroubleInputManager : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    BoxCollider2D inputCollider;

    void Start()
    {
        inputCollider = GetComponent<BoxCollider2D>();
        // Doubling the top-right corner's world point gives the full screen size when the camera
        // is centred on the origin, so the collider catches touches anywhere.
        Vector3 limit = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0.0f));
        inputCollider.size = new Vector2(limit.x * 2, limit.y * 2);
        // Paired with the removal in OnDestroy. A new delegate for the same method on the same
        // object compares equal, so that removal unsubscribes this handler.
        TimeBar.timeoutEvent += new TimeBar.OnTimeout(HandleTimeoutEvent);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (MiniGameController.Current.GameIsRunning())
        {
            if (TurtleTroubleRabbit.instance.state == TurtleTroubleRabbit.State.READY || TurtleTroubleRabbit.instance.state == TurtleTroubleRabbit.State.SLIDINGOFF)
            {
                TurtleTroubleRabbit.instance.StartFlying();
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (MiniGameController.Current.GameIsRunning())
        {
            if (TurtleTroubleRabbit.instance.state == TurtleTroubleRabbit.State.JUMPING)
            {
                TurtleTroubleRabbit.instance.EndFlying();
            }
        }
    }

    public void HandleTimeoutEvent()
    {
        // Lands a flight still in progress when time runs out, so the rabbit checks for a turtle
        // below it.
        if (TurtleTroubleRabbit.instance.state == TurtleTroubleRabbit.State.JUMPING)
        {
            TurtleTroubleRabbit.instance.EndFlying();
        }
    }

    void OnDestroy()
    {
        TimeBar.timeoutEvent -= new TimeBar.OnTimeout(HandleTimeoutEvent);
    }
}
