/*
 * Turns a pointer drag into a physics throw and follows the throw until it scores, misses or
 * leaves the play area. A drag can start while the game runs if the ball is unthrown and nearer
 * than the draggable depth, or if it waits at the take position after a reset. Upward pointer
 * moves record charge samples. Releasing while the charge is alive pushes the ball with a force
 * built from the first sample, the release point and the elapsed time. Goal triggers and floor
 * hits report to the board, and Reset parks the ball and glides it to the take position, one ball
 * at a time.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class BBall : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
	public enum Direction {
		None,
		Left,
		Right
	};

	/// <summary>
	/// Sibling balls: Throw and Goal read them for rapid-fire eligibility, and Update reads them so
	/// only one ball glides back at a time.
	/// </summary>
	public List<BBall> otherBalls;

	public BasketballBoard board;
	public Rigidbody mRigidbody;
	/// <summary>
	/// Set by Throw and cleared by Goal, Miss or ResetThrowValues; other balls read it to decide
	/// rapid-fire eligibility.
	/// </summary>
	public bool thrown;
	public bool eligibleForRapidFire;
	public bool scored;
	public bool dragged;
	/// <summary>
	/// Recomputed every frame while resetting. It is true only if no other ball is already gliding,
	/// which queues the balls for the take position.
	/// </summary>
	public bool movingToReset;

	private Vector3 oldPos;

	/// <summary>
	/// Seconds since the last charge sample; Update ends the charge once it passes speedRequired,
	/// so the swipe must keep moving up to stay throwable.
	/// </summary>
	private float chargeTimer;
	/// <summary>
	/// Time.time of the first sample in the current charge; zero means no charge has started.
	/// </summary>
	private float chargeStartTime;
	private float respawnTimer;
	/// <summary>
	/// Pointer positions of the charge samples; Throw uses only the first one, as the swipe origin.
	/// </summary>
	private List<Vector2> chargePositions = new List<Vector2>();

	/// <summary>
	/// Reset places the ball at ballStartPos and Update glides it to ballTakePos, the only spot
	/// where a resetting ball can be grabbed.
	/// </summary>
	private static Vector3 ballStartPos = new Vector3(-1, -4.5f, -7.5f);
	private static Vector3 ballTakePos = new Vector3( -1, -3, -7.5f );
	private static float downBoundary = -5;
	private static float leftBoundary = -5;
	private static float rightBoundary = 5;
	private static float throwLineZValue = -7.5f;
	private static float draggableZValue = -1.5f;
	/// <summary>
	/// Longest gap, in seconds, allowed between two upward samples before the charge lapses.
	/// </summary>
	private static float speedRequired = 0.3f ;
	private static float powerCap = 265 ;
	private static float powerCapX = 500;
	private static float powerOffsetX = 0.025f;
	private static float powerOffset = 0.035f ;
	private static float powerOffsetLowArc = 0.045f ;
	/// <summary>
	/// CalculateArc maps the swipe height fraction onto 0.4 to 0.8, and that value then splits the
	/// force between upward and forward.
	/// </summary>
	private static float percentageRangeStart = 0.4f ;
	private static float percentageRangeStop = 0.8f ;
	private static float respawnWaitTime = 0.75f;
	private static float ballSpeedReset = 2.0f;
	private static float resetDirectionNeededLength = 2.0f;
	private static float resetDirectionNeededHeight = 2.0f;
	private static int dragsNeededForReset = 2;

	private bool charging;
	private bool resetting;
	private bool missed;
	private bool enteringGoal;
	private bool touchedRing;
	private bool touchedBackboard;
	private bool rapidFireShot;
	private int dragCount;

	public Direction chargeDirection;

	/// <summary>
	/// Midpoint of that range: (0.8 - 0.4) / 2 + 0.4 = 0.6. Arcs above it use powerOffset, and the
	/// rest use powerOffsetLowArc.
	/// </summary>
	private float percentageRangeMiddle{
		get { return (percentageRangeStop - percentageRangeStart) / 2 + percentageRangeStart ; }
	}

	void Start() {
		mRigidbody = GetComponent<Rigidbody>();
		// A time-out drops a ball that is still held, so it falls instead of staying pinned to the
		// pointer.
		TimeBar.timeoutEvent += HandleTimeOutEvent;
	}

	public void HandleTimeOutEvent()
	{
		if (dragged) {
			Drop ();
		}
	}
	
	void Update() {
		// && binds tighter than ||, so each bound is paired with the timer, and the check waits
		// respawnWaitTime after each respawn before it can fire again.
		if (transform.position.y < downBoundary && respawnTimer >= respawnWaitTime ||
		    transform.position.x < leftBoundary && respawnTimer >= respawnWaitTime ||
		    transform.position.x > rightBoundary && respawnTimer >= respawnWaitTime) {
			Miss ();
			Reset ();
			respawnTimer = 0;

			if( Giraffe.ballToLookAt == transform )
				Giraffe.ballToLookAt = null;
		}

		// Runs every frame and Charge zeroes it, so it measures the time since the last upward
		// move.
		chargeTimer += Time.deltaTime;
		if (chargeTimer > speedRequired) {
			StopCharge();
		}

		if (respawnTimer <= respawnWaitTime ) {
			respawnTimer += Time.deltaTime;
		}

		if (resetting) {
			movingToReset = true;

			// A ball keeps its flag after arriving, so this one waits at ballStartPos until the
			// ball ahead of it is grabbed.
			foreach (BBall ball in otherBalls) {
				if (ball.movingToReset)
					movingToReset = false;
			}
			
			if (movingToReset) {
				// Moves at ballSpeedReset units per second; the body is kinematic, so physics does
				// not fight the glide.
				transform.position = Vector3.MoveTowards (transform.position, ballTakePos, ballSpeedReset * Time.deltaTime );
			}
		}

		// Debug builds only: key A fires a fixed test shot from a set point.
		if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.A)) {
			ResetThrowValues();
			mRigidbody.velocity = Vector3.zero;
			mRigidbody.angularVelocity = Vector3.zero;
			transform.position = new Vector3(0f,-0.52f,-5.8f);
			mRigidbody.AddForce(0f, 100f, 150f);
			thrown = true;
		}
	}

	/// <summary>
	/// A goal needs GoalAreaEnter and then GoalAreaExit; touching the exit without the enter first
	/// only clears the flag.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		if ( other.gameObject.name == "GoalAreaEnter" ) {
			enteringGoal = true;
		} 
		if ( other.gameObject.name == "GoalAreaExit" ) {
			if(enteringGoal) {
				Goal();
			}
			enteringGoal = false;
		}
	}

	void OnCollisionEnter(Collision collision) {
		// Backboard hits above speed 5 play one of three bounce clips, because Random.Range with
		// int bounds returns 1 to 3.
		if (collision.gameObject.name == "Backboard") {
			if (mRigidbody.velocity.magnitude > 5) {
				AudioManager.Instance.PlaySFX("Audio/MiniGameBasketBaller/BasketballBounce" + Random.Range(1, 4).ToString());
			}
		}

		// The ring and backboard flags feed the no-rim and no-backboard bonuses in
		// BasketballBoard.Score.
		if (collision.gameObject.name == "Ring") {
			touchedRing = true;
		}
		if (collision.gameObject.name == "Backboard") {
			touchedBackboard = true;
		}

		if (collision.gameObject.name == "Stopboard") {
			mRigidbody.velocity = Vector3.zero;
			mRigidbody.angularVelocity = Vector3.zero;
		}

		// A floor hit counts as a miss only for a thrown, unscored ball, and only Floor, not
		// FloorLow, plays the bounce sound.
		if (collision.gameObject.name == "Floor" || collision.gameObject.name == "FloorLow") {
			if ( thrown && !scored ) {
				Miss();
			}
			if (mRigidbody.velocity.magnitude > 5) {
				if(collision.gameObject.name == "Floor")
				{
					AudioManager.Instance.PlaySFX("Audio/MiniGameBasketBaller/BasketballBounce" + Random.Range(1, 4).ToString());
				}
			}
		}
	}
	
	/// <summary>
	/// Kinematic without gravity hands the motion to the glide in Update, and resetting lets
	/// OnBeginDrag accept the ball at the take position.
	/// </summary>
	public void Reset() {
		transform.position = ballStartPos;
		mRigidbody.velocity = Vector3.zero;
		mRigidbody.angularVelocity = Vector3.zero;
		mRigidbody.useGravity = false;
		mRigidbody.isKinematic = true;
		resetting = true;
		ResetThrowValues();
	}

	/// <summary>
	/// Clears per-throw state only; dragged and the charge samples are left as they are.
	/// </summary>
	public void ResetThrowValues() {
		thrown = false;
		scored = false;
		missed = false;
		enteringGoal = false;
		touchedRing = false;
		touchedBackboard = false;
		rapidFireShot = false;
		dragCount = 0;
		chargeTimer = 0;
	}

	#region IBeginDragHandler
	public void OnBeginDrag(PointerEventData eventData)
    {
        if (!MiniGameController.Current.GameIsRunning()) 
            return;

        // Either the ball is unthrown and nearer than draggableZValue, or it sits at ballTakePos
        // while still resetting.
        if ( transform.position.z < draggableZValue && !thrown || transform.position == ballTakePos && resetting) {
            mRigidbody.isKinematic = true;
            mRigidbody.useGravity = false;
            // Pinned to the throw line under the pointer, and kept kinematic so gravity can't pull
            // it away mid-drag.
            transform.position = GetWorldThrowPos(eventData.position); 
            dragged = true;
            resetting = false;
            movingToReset = false;
            ResetThrowValues();

            Giraffe.ballToLookAt = transform;
    
            // Baseline for the per-event direction and cancel checks in OnDrag.
            oldPos = eventData.position;

            // The press point becomes the first sample, so a swipe that never lapses measures from
            // where it began.
            Charge(eventData);
        }
	}
	#endregion

	#region IDragHandler
	public void OnDrag(PointerEventData eventData){
        if (!dragged || !MiniGameController.Current.GameIsRunning()) return;

        // Counts drag events, not distance; OnEndDrag and the cancel check both compare it with
        // dragsNeededForReset.
        dragCount++;
		transform.position = GetWorldThrowPos(eventData.position);


		if (dragCount >= dragsNeededForReset) {
			// Cancels the charge when one event moves down more than Screen.height / Screen.dpi *
			// 2 pixels (1920 px at 480 dpi gives 8), or sideways by the width-based amount against
			// the charge direction.
			if (eventData.position.y < oldPos.y - Screen.height / Screen.dpi * resetDirectionNeededHeight// Past charged XY
			    || eventData.position.x > oldPos.x + Screen.width / Screen.dpi * resetDirectionNeededLength && chargeDirection == Direction.Left
			    || eventData.position.x < oldPos.x - Screen.width / Screen.dpi * resetDirectionNeededLength && chargeDirection == Direction.Right
			    ) {
				StopCharge ();
			}
		}

		// Any upward move adds a sample and restarts the timeout; after a cancel this begins a
		// fresh charge from this point.
		if (eventData.position.y > oldPos.y) {
			Charge (eventData);
		}

		// The delta is per event: oldPos holds the previous event, not the press point.
		oldPos = eventData.position;
	}
	#endregion

	#region IEndDragHandler
	public void OnEndDrag(PointerEventData eventData){
        if (dragged && MiniGameController.Current.GameIsRunning()) {
			Drop ();
			// A quick flick with fewer than two drag events adds its release to the running charge;
			// a charge that already ran out is not restarted, so the ball is only dropped.
			if (dragCount < dragsNeededForReset && charging) {
				Charge(eventData);
			}
			if( charging ) {
				Throw( eventData );
			}
		}
		// Cleared every time, so the next drag starts with no samples and Direction.None.
		StopCharge ();
	}
	#endregion

	/// <summary>
	/// Gives the ball back to physics; it is used on release and on time-out.
	/// </summary>
	public void Drop() {
		mRigidbody.isKinematic = false;
		mRigidbody.useGravity = true;
		dragged = false;
	}

	private void Throw(PointerEventData eventData) {
		eligibleForRapidFire = true;
		// Rapid fire needs every other ball to be in the air when this one leaves.
		foreach (BBall ball in otherBalls) {
			if ( !ball.thrown )
				eligibleForRapidFire = false;
		}

		// Swipe vector from the first sample to the release point, over the time since that
		// sample.
		Vector2 chargeDifferenceStartToRelease = eventData.position - chargePositions[0];
		float chargeDifferenceTime = Time.time - chargeStartTime;
		mRigidbody.AddForce( CalculateArc (chargeDifferenceStartToRelease, chargeDifferenceTime) , ForceMode.Force);

		thrown = true;

		AudioManager.Instance.PlaySFX("Audio/MiniGameBasketBaller/Swoosh" + Random.Range(1, 4).ToString());
	}

	/// <summary>
	/// Samples accumulate, while the start time and the direction are set only at the first sample
	/// of a charge.
	/// </summary>
	private void Charge(PointerEventData eventData) {
		charging = true;
		chargeTimer = 0;
		// The direction comes from the first sideways move and stays until StopCharge; a purely
		// vertical move leaves it None.
		if (chargeDirection == Direction.None) {
			if( eventData.position.x < oldPos.x ) {
				chargeDirection = Direction.Left;
			} else if ( eventData.position.x > oldPos.x ) {
				chargeDirection = Direction.Right;
			}
		}

		chargePositions.Add (eventData.position);
		if (chargeStartTime == 0) {
			chargeStartTime = Time.time;
		}
	}

	private void StopCharge() {
		charging = false;
		chargeTimer = 0;
		chargeStartTime = 0;
		chargePositions.Clear ();
		chargeDirection = Direction.None;
	}

	/// <summary>
	/// The scored guard stops a second pass through the goal from paying again.
	/// </summary>
	private void Goal() {
		if ( !scored ) {
			// The eligibility set at throw time is kept only if every other ball has also scored.
			if( eligibleForRapidFire) {
				foreach(BBall ball in otherBalls) {
					if( !ball.scored  )
						eligibleForRapidFire = false;
				}
				if( eligibleForRapidFire ) {
					rapidFireShot = true;
				}
			} 
			scored = true;
			thrown = false;
			board.Score( touchedRing, touchedBackboard, rapidFireShot );
		}
	}

	private void Miss() {
		// Reports only once per throw, and never for a scored one; ResetThrowValues clears both.
		if( !missed && !scored ) {
			missed = true;
			thrown = false;
			board.Miss();
		}
	}

	/// <summary>
	/// Example, on a 1920x1080 screen at 480 dpi: a swipe 960 px up and 100 px right over 0.2 s
	/// gives a height fraction of 0.5, mapped to 0.6, so the low arc applies: 960 / 0.2 * 0.045 * 4
	/// = 864, capped at 265. The side force is 100 * 2.25 * 0.025 = 5.625, and the result is
	/// (5.625, 159, 106).
	/// </summary>
	private Vector3 CalculateArc(Vector2 diffPos, float diffTime) {
		var percentageHeight = (diffPos.y / Screen.height) ; // Make percentage
		percentageHeight = Mathf.Min (percentageHeight, 1f);	// Make 100% the max value instead of over. (Can get over 100% because of swiping over borders)

		//Y height
		percentageHeight *=  (percentageRangeStop - percentageRangeStart); 	// Make percentage on a range
		percentageHeight += percentageRangeStart; 							// Make percentage on a range

		var upwardForceModule = diffPos.y / diffTime;

		// A value of exactly 0.6 counts as a low arc.
		if (percentageHeight > percentageRangeMiddle) {
			upwardForceModule *= powerOffset;
		} else {
			upwardForceModule *=  powerOffsetLowArc; 
		}
	
		var upwardForce = upwardForceModule * Screen.height / Screen.dpi;
		upwardForce = Mathf.Min (upwardForce, powerCap);

		//X
		var sideForce = diffPos.x * (Screen.width / Screen.dpi);
		sideForce *= powerOffsetX;
		sideForce = Mathf.Clamp (sideForce, -powerCapX, powerCapX);

		// The mapped fraction weights up against forward: at 0.8 the split is 80% up and 20%
		// forward, and the two parts always total upwardForce.
		return new Vector3(sideForce, percentageHeight * upwardForce, (1-percentageHeight) * upwardForce);
	}

	private Vector3 GetWorldThrowPos(Vector3 vector){
		// Unprojecting at the ball's current screen depth keeps the point at the ball's distance
		// before z is forced onto the throw line.
		vector.z = Camera.main.WorldToScreenPoint (this.gameObject.transform.position).z;
		vector = Camera.main.ScreenToWorldPoint (vector);
		vector.z = throwLineZValue;
		return vector;
	}

	/// <summary>
	/// Unsubscribes so the static event no longer calls into this destroyed ball.
	/// </summary>
	private void OnDestroy()
	{
		TimeBar.timeoutEvent -= HandleTimeOutEvent;
	}
}
