/*
 * Lets a pointer drag a 2D physics body: a drag start enlarges the object by 0.1 on each axis,
 * makes its body kinematic with zero gravity and snaps it under the pointer, each drag event moves
 * it along, and ending the drag, or calling Drop directly, restores the saved scale and gravity
 * and returns it to dynamic physics.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Dragable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IEventSystemHandler {

	public bool dragged;
	public Rigidbody2D mRigidbody;

	float previousGravityScale;
	Vector3 previousScale;

	public void OnBeginDrag(PointerEventData eventData)
	{
		previousScale = transform.localScale;
		transform.localScale = new Vector3(transform.localScale.x + 0.1f, transform.localScale.y + 0.1f, transform.localScale.z + 0.1f);

		mRigidbody.isKinematic = true;

		previousGravityScale = mRigidbody.gravityScale;
		mRigidbody.gravityScale = 0;
		transform.position = GetWorldThrowPos(eventData.position);
		dragged = true;
	}
	public void OnDrag(PointerEventData eventData)
	{
		if(dragged)
		{
			transform.position = GetWorldThrowPos(eventData.position);
		}
	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		if(dragged)
		{
			Drop ();
		}
	}

	public void Drop()
	{
		transform.localScale = previousScale;
		mRigidbody.gravityScale = previousGravityScale;
		mRigidbody.isKinematic = false;
		dragged = false;
	}

	/// <summary>
	/// Keeps the object's current depth from the main camera, so ScreenToWorldPoint places it in
	/// its own plane rather than at the camera.
	/// </summary>
	Vector3 GetWorldThrowPos(Vector3 position)
	{
		position.z = Camera.main.WorldToScreenPoint(gameObject.transform.position).z;

		return Camera.main.ScreenToWorldPoint(position);
	}
}
