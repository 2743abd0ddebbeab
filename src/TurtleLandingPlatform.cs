/*
 * A floating platform that a row spawns, slides horizontally to an end point with a DOTween move,
 * and then returns to one of the shared per-area rarity pools. Create loads a prefab for a type
 * chosen by rarity and area, and Init parents the platform under the row. MoveBetween starts the
 * linear tween and mirrors the sprite for the direction. UpdateMoveBetweenTime and SpeedUpdate
 * rebuild the tween part-way through, and every path ends in OnMoveBetweenComplete.
 */
using UnityEngine;
using DG.Tweening;

public class TurtleLandingPlatform : MonoBehaviour, IPoolable
{
	public SpriteRenderer sprite;
	public Type mType;
	/// <summary>
	/// mRarity and mAreaClass pick the pool the platform returns to after its move.
	/// </summary>
	public Rarity mRarity;
	public int mAreaClass;

	private Vector3 mScale;
	private Transform mTransform;
	private Transform mParentRow;
	private GameObject mGameObject;

	private Tween moveForwardTween;

	private TurtleTroubleCommon.MovementDirection movementDirection;

	private Vector3 mEndPosition;

	public enum Rarity
	{
		Common = 0,
		Uncommon = 1,
		Rare = 2
	}

	public enum Type
	{
		AirMatress = 0,
		Ball = 1,
		Barrel = 2,
		Duck = 3,
		FlipFlop = 4,
		Boat = 5,
		Croc = 6,
		Drum = 7,
		Hat = 8,
		Melon = 9,
		Pizza = 10,
		Poo = 11,
		Sandwich = 12,
		Hotdog = 13,
		Sub = 14,
		Turntable = 15,
		Can = 16
	}

	public static TurtleLandingPlatform Create(Transform parentRow, TurtleTroubleCommon.MovementDirection moveDir, Rarity rarity, int areaNumber = -1)
	{
		GameObject gameObject = null;
		
		// -1 means use the row manager's current area.
		if (areaNumber == -1)
		{
			areaNumber = TurtleTroubleRowManager.areaNumber;
		}

		Type _type = TurtleTroubleFloaties.getType(rarity, areaNumber);

		string path = "TurtleTrouble/Floatie" + _type.ToString();

		// Ball has numbered prefab variants; integer Random.Range excludes its upper bound, so 1
		// to 4 is appended.
		if(_type == Type.Ball)
			path += UnityEngine.Random.Range(1, 5).ToString();

		gameObject = (GameObject)Instantiate(Resources.Load(path));

		TurtleLandingPlatform tp = gameObject.GetComponent<TurtleLandingPlatform>();

		tp.Init(parentRow, moveDir);

		return tp;
	}
	
	public void Init(Transform parentRow, TurtleTroubleCommon.MovementDirection moveDir)
	{

		// Position is set before parenting, so the platform starts at the row's world position.
		transform.position = parentRow.position;
		transform.parent = parentRow;
		mTransform = transform;
		mParentRow = parentRow;
		mGameObject = this.gameObject;
		mScale = mGameObject.transform.localScale;
		movementDirection = moveDir;
	}

	public void FlipSprite()
	{

		// x scale becomes exactly 1 for LEFT and -1 for any other direction; y and z keep the
		// values captured in Init.
		if (movementDirection.Equals(TurtleTroubleCommon.MovementDirection.LEFT))
		{
			mGameObject.transform.localScale = new Vector3(1, mScale.y, mScale.z);
		}
		else
		{
			mGameObject.transform.localScale = new Vector3(-1, mScale.y, mScale.z);
		}
	}

	public void MoveBetween(Transform startFromParent, Vector3 endPosition, float duration, TurtleTroubleCommon.MovementDirection direction)
	{

		mEndPosition = endPosition;

		mTransform.SetParent(startFromParent);
		mParentRow = startFromParent;
		mTransform.localPosition = Vector3.zero;

		movementDirection = direction;

		FlipSprite();

		// Only world x is tweened, at constant speed; y and z follow the parent.
		moveForwardTween = mTransform.DOMoveX(endPosition.x, duration).SetEase(Ease.Linear).OnComplete(() =>
			{
				OnMoveBetweenComplete();
			});

	}

	public void UpdateMoveBetweenTime(Transform startFromParent, Vector3 endPosition, float duration, float time)
	{

		// This local is the platform's own transform, so both resets put it at its parent's
		// origin.
		Transform mParentRow = transform;

		Vector3 pos = Vector3.zero;
		mTransform.localPosition = pos;
		mParentRow.localPosition = pos;

		moveForwardTween.Kill();
		moveForwardTween = mTransform.DOMoveX(endPosition.x, duration).SetEase(Ease.Linear);
		// Goto with true jumps to the given time and keeps playing, so the platform appears
		// already part-way along the row.
		moveForwardTween.Goto(time, true);
		moveForwardTween.OnComplete(() =>
			{
				OnMoveBetweenComplete();
			});
	}

	public void SpeedUpdate(Vector3 startPosition, Vector3 endPosition, float duration)
	{
		// Remaining time scales with remaining distance. Example: start x -5, end x 5 and current
		// x 0 give max -10 and current -5, a ratio of 0.5, so with duration 4 the new tween runs 2
		// seconds.
		float max = startPosition.x - endPosition.x;
		float current = mTransform.position.x - endPosition.x;

		float percentLeft = current / max;

		moveForwardTween.Kill();
		moveForwardTween = mTransform.DOMoveX(endPosition.x,duration * percentLeft).SetEase(Ease.Linear);
		moveForwardTween.OnComplete(() =>
			{
				OnMoveBetweenComplete();
			});
	}

	private void OnMoveBetweenComplete()
	{

		// Returns to a pool only when its rounded x matches the end x. Example: x 4.6 and end 5
		// both round to 5 and pass.
		if (Mathf.RoundToInt(transform.position.x) == Mathf.RoundToInt(mEndPosition.x))
		{
			switch (mRarity)
			{
				case Rarity.Rare:
						TurtleTroubleRowManager.areaRarePools[mAreaClass].AddObjectToPool(this);
					break;
				case Rarity.Uncommon:
						TurtleTroubleRowManager.areaUncommonPools[mAreaClass].AddObjectToPool(this);
					break;
				default:
						TurtleTroubleRowManager.areaCommonPools[mAreaClass].AddObjectToPool(this);
					break;
			}

		}
	}

	public void Activate()
	{
		mGameObject.SetActive(true);
	}
	
	public void Deactivate()
	{
		// The running tween is killed so an inactive, pooled platform stops moving.
		if (moveForwardTween != null && moveForwardTween.IsPlaying())
		{
			moveForwardTween.Kill();
		}
		mGameObject.SetActive(false);
	}

	public TurtleTroubleCommon.MovementDirection MovementDirection()
	{
		return movementDirection;
	}

	public TurtleLandingPlatformRow GetParentRow()
	{
		// GetComponent gives null if the current parent has no row component.
		return mParentRow.gameObject.GetComponent<TurtleLandingPlatformRow>();
	}
	
}
