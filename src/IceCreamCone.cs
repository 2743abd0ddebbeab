/*
 * Single draggable ice-cream cone moved by a TargetJoint2D that follows the pointer while the
 * swirl manager allows interaction. Swirl nodes that land on its sticky collider from above are
 * fixed to it with FixedJoint2D components, up to maxJoints, and the melt animation starts once
 * more than two are attached. ReleaseConeStickie and ReleaseConeStickies remove those joints, and
 * CheckSwirlHeight counts resting nodes stacked above a start point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class IceCreamCone : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public Rigidbody2D m_rigidbody2D;
	public TargetJoint2D targetJoint;
	public Transform heightCheckStartPoint;

	public bool isDragged;

	private GameObject _gameObject;
	private Transform _transform;
	private Vector3 initialPosition;
	private Vector2 targetPosition;
	/// <summary>
	/// Joints added by StickToCone; the list is created in Start, before any collision adds to it.
	/// </summary>
	private List<FixedJoint2D> _coneStickies;

	private int maxJoints = 6;
	public static IceCreamCone instance;

	public Transform graphicsGroup;
	public ShaderMultiBuddyRecolorR multiBuddyRecolorR;
	public Animator iceCreamMeltAnimator;

	/// <summary>
	/// The animator parameter hash is cached so it is not recomputed on every call.
	/// </summary>
	private int _meltHash = Animator.StringToHash("Melt");

	public Transform Transform
	{
		get { return _transform; }
		set { _transform = value; }
	}

	// ———————————————————— MONO ————————————————————
	private void Awake()
	{
		// A second cone destroys only this component, not its GameObject.
		if (instance != null)
		{
			Destroy(this);
		}
		else
		{
			instance = this;
		}

		_gameObject = gameObject;
		_transform = transform;
		targetPosition = _transform.position;
		// The joint target starts at the cone's own position, so the cone holds still until it is
		// dragged.
		targetJoint.target = targetPosition;

		DG.Tweening.DOTween.Init();
	}

	private Collider2D[] _overlapHits = new Collider2D[5];

	private void Start()
	{
		initialPosition = _transform.position;
		_coneStickies = new List<FixedJoint2D>();

		UpdateMeltToLevelColors();
		SwirlyCrocodileCanvas.instance.FocusEyesOn(_transform);
	}

	// ———————————————————— ———————————————————— ————————————————————
	#region DRAG_HANDLES

	public void OnBeginDrag(PointerEventData eventData)
	{
		// A drag that starts while interaction is disabled is ignored for its whole length,
		// because OnDrag checks isDragged.
		if (IceSwirlManager.instance.isAllowInteraction)
			isDragged = true;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (isDragged)
		{
			var position = Camera.main.ScreenToWorldPoint(eventData.position);
			// Only x and y are kept, so the target ignores the camera's depth.
			targetPosition = new Vector3(position.x,position.y);
			targetJoint.target = targetPosition;

			SwirlyCrocodileCanvas.instance.SetConePosition(_transform.position);
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (isDragged)
			isDragged = false;
	}

	#endregion

	public void UpdateMeltToLevelColors()
	{
		multiBuddyRecolorR.color = IceSwirlManager.level.color;
		multiBuddyRecolorR.shadingColor = IceSwirlManager.level.shadingColor;
		multiBuddyRecolorR.ManualUpdate();
	}

	public void SetVisible(bool isEnabled)
	{
		graphicsGroup.gameObject.SetActive(isEnabled);

		if (isEnabled)
		{
			UpdateMeltToLevelColors();
			graphicsGroup.localScale = Vector3.one;
			// From() animates from half size up to the full scale just set.
			graphicsGroup.DOScale(new Vector3(.5f, .5f, 1), .15f).From();
		}
		else
		{
			iceCreamMeltAnimator.SetBool(_meltHash, false);
		}
	}

	public void Release()
	{
		isDragged = false;
	}

	public void ReCenter()
	{
		targetJoint.target = initialPosition;
		_transform.position = initialPosition;
	}

	private void StickToCone(IceSwirlNode toNode)
	{
		if (toNode != null)
		{
			var fixedJoint2D = _gameObject.AddComponent<FixedJoint2D>();
			fixedJoint2D.enableCollision = true;
			fixedJoint2D.autoConfigureConnectedAnchor = true;
			fixedJoint2D.connectedBody = toNode.m_rigidbody2D;
			fixedJoint2D.enabled = true;

			toNode.stickiedConeJoint = fixedJoint2D;
			_coneStickies.Add(fixedJoint2D);
			// The melt starts when the third joint is added and is only set if it is not already
			// on.
			if (_coneStickies.Count > 2 && ! iceCreamMeltAnimator.GetBool(_meltHash))
				iceCreamMeltAnimator.SetBool(_meltHash, true);
		}
	}

	public void OnCollisionEnter2D(Collision2D collision)
	{
		// Once six joints exist, further collisions attach nothing.
		if (_coneStickies.Count < maxJoints)
		{
			for (int i = 0; i < collision.contacts.Length; i++)
			{
				if (collision.contacts[i].collider.CompareTag("IceSwirl") && collision.contacts[i].otherCollider.CompareTag("Sticky"))
				{
					// Accepts only contacts whose normal points mostly down (y below -0.5, within
					// about 60 degrees of vertical); break adds at most one joint per collision.
					if (collision.contacts[i].normal.y < -.5f)
					{
						StickToCone(collision.contacts[i].collider.GetComponent<IceSwirlNode>());
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Calls to this method are compiled only when the DEBUGZ symbol is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUGZ")]
	private void DebugNormal(Vector2 point, Vector2 normal)
	{
	}

	public void ReleaseConeStickie(FixedJoint2D joint)
	{
		_coneStickies.Remove(joint);
		Destroy(joint);
	}

	public void ReleaseConeStickies()
	{
		for (int i = 0; i < _coneStickies.Count; i++)
		{
			// Joints already destroyed compare equal to null in Unity and are skipped before the
			// list is cleared.
			if (_coneStickies[i] != null)
				Destroy(_coneStickies[i]);
		}
		_coneStickies.Clear();
	}

	/// <summary>
	/// Steps a 0.2-radius circle upward from heightCheckStartPoint: each time it finds a node
	/// moving vertically slower than 2, it moves up 0.4 and counts one. Three resting nodes return
	/// 3. If the nodes found are all moving, the circle stays put and retries, so maxcount limits
	/// the loop to 25 passes.
	/// </summary>
	public int CheckSwirlHeight()
	{
		int height = 0;

		int maxcount = 25;
		var start = heightCheckStartPoint.position;
		var radius = .2f;
		var mask = IceSwirlManager.iceSwirlLayerMask;

		for (int i = 0; i < 5; i++)
		{
			// Clears the shared hit buffer so entries from an earlier call are not read.
			_overlapHits[i] = null;
		}

		for (int i = 0; i < maxcount; i++)
		{
			var count = Physics2D.OverlapCircleNonAlloc(start, radius, _overlapHits, mask);
			if (count == 0)
				break;

			for (int j = 0; j < count; j++)
			{
				if (_overlapHits[j] != null)
				{
					var node = _overlapHits[j].GetComponent<IceSwirlNode>();

					if (node.m_rigidbody2D.velocity.y > -2 && node.m_rigidbody2D.velocity.y < 2)
					{
						start += Vector3.up * radius * 2;
						height += 1;
						break;
					}
				}
			}
		}

		return height;
	}

	[System.Diagnostics.Conditional("DEBUGZ")]
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		// _transform is set in Awake; the check skips drawing before that.
		if (_transform != null)
		{
			Gizmos.DrawSphere(_transform.position, .1f);

			for (int i = 0; i < _coneStickies.Count; i++)
			{
				if (_coneStickies[i] != null && _coneStickies[i].connectedBody != null)
				{
					Vector2 v = _coneStickies[i].connectedBody.position;
					Gizmos.DrawLine(_transform.position, new Vector3(v.x, v.y, _transform.position.z));
				}
			}
		}
	}
}
