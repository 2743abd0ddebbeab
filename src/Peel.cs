/*
 * Turns downward drags into peeling progress for a banana. Downward movement adds up in dragValue,
 * which as a fraction of the on-screen gap between the markers scrubs both peel animations. It
 * also triggers a one-time hint and, near the end, sends the banana to the gorilla. A rightward
 * drag past a quarter of the screen width sends it to the trash instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Peel : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
	public Banana banana;

	public GameObject topMarker;
	public GameObject bottomMarker;

	public Animator leftPeelAnimator;
	public Animator rightPeelAnimator;

	public Vector2 currentPointerPosition;

	public float dragValue;

	private Vector2 startPointerPosition;
	private Vector2 topPosition;
	private Vector2 bottomPosition;

	private float dragDistance;
	private float throwAwayDistance;

	/// <summary>
	/// Capped at 1 so the animations never scrub past their end: 150 px over a 300 px gap gives
	/// 0.5.
	/// </summary>
	public float dragPercentage {
		get { return Mathf.Min(dragValue / dragDistance, 1); }
	} 

	void Start() {
		dragValue = 0;

		// Zero speed freezes the animators, so only Play with a normalized time moves them.
		leftPeelAnimator.speed = 0;
		rightPeelAnimator.speed = 0;

		CalculateDragDistance();
		BoxCollider2D tempBoxCollider = GetComponent<BoxCollider2D> ();

		Vector3 point = Camera.main.ScreenToWorldPoint (new Vector3(Screen.width, Screen.height, 0));

		// The collider size is the world point of the screen's top-right corner, doubled in each
		// axis.
		tempBoxCollider.size = new Vector2(point.x * 2, point.y*2);
	}

	void CalculateDragDistance() {
		topPosition = Camera.main.WorldToScreenPoint(topMarker.transform.position);  
		bottomPosition = Camera.main.WorldToScreenPoint(bottomMarker.transform.position);

		// Gap in screen pixels between the markers, measured once at Start.
		dragDistance = topPosition.y - bottomPosition.y;
		throwAwayDistance = Screen.width / 4;
	}

	void SetPeel() {
		leftPeelAnimator.Play("PeelingLeft", 0, dragPercentage);
		rightPeelAnimator.Play("PeelingRight", 0, dragPercentage);

		// The hint appears at 20% for the first bad banana, only while the hand has not yet played
		// and the stored seen-instructions value matches. While this branch is taken, the 95%
		// check below is not reached.
		if (dragPercentage >= 0.2f && banana.isFirstBadBanana && !banana.gorilla.spawner.handAnimated) {
			if(PlayerPrefs.GetInt(PlayerPrefsHelper.seenPeelInstructions) == PlayerPrefsHelper.seenPeelInstructionsValue)
			{
				banana.gorilla.spawner.hand.PlaySwipeRightAnimation();
				banana.gorilla.spawner.handAnimated = true;
			}
		}
		else if (dragPercentage >= 0.95f)
			banana.bananaState = Banana.State.goingToGorilla;
	}

	#region IBeginDragHandler
	public void OnBeginDrag(PointerEventData eventData) {
		if (!MiniGameController.Current.GameIsRunning()) 
			return;
	
		startPointerPosition = eventData.position;
		currentPointerPosition = eventData.position;
	}
	#endregion

	#region IDragHandler
	public void OnDrag(PointerEventData eventData)
    {
        if (!MiniGameController.Current.GameIsRunning()) 
            return;

        if( banana.bananaState == Banana.State.empty || banana.bananaState == Banana.State.goingToPlayArea)
        {
            // Checked before peeling, so a rightward throw wins even when the same move also went
            // down.
            if (eventData.position.x >= startPointerPosition.x + throwAwayDistance)
            {
                banana.bananaState = Banana.State.goingToTrash;
                return;
            }

            // Only downward movement counts and upward moves subtract nothing: moving from y 500
            // to 470 adds 30, and moving back up leaves the progress unchanged.
            if (eventData.position.y < currentPointerPosition.y)
            {
                float differenceInPointerPosition = currentPointerPosition.y - eventData.position.y;

                dragValue += differenceInPointerPosition;

                SetPeel();
            }
            
            // Updated on every event, upward ones included, so the next delta starts from the
            // latest point.
            currentPointerPosition = eventData.position;
            
        }

	}
	#endregion

	#region IEndDragHandler
	public void OnEndDrag(PointerEventData eventData) {
		currentPointerPosition = Vector2.zero;
	}
	#endregion
}
