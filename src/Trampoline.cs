/*
 * Lets the player slide the trampoline horizontally by dragging. A drag that begins while the game
 * runs snaps the trampoline's x to the pointer and sets dragged. Later drag events follow the
 * pointer only while that flag is set, and ending the drag or calling Drop clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Trampoline : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
	public bool dragged = false;

	public void OnBeginDrag(PointerEventData eventData)
	{
		if(MiniGameController.Current.GameIsRunning() == true)
		{
			Vector3 pos = transform.position;
			pos.x = GetWorldPos(eventData.position).x;
			transform.position = pos;
			dragged = true;
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		// A drag begun while the game was stopped never sets the flag, so it cannot move the
		// trampoline.
		if(MiniGameController.Current.GameIsRunning() == true && dragged == true)
		{
			Vector3 pos = transform.position;
			pos.x = GetWorldPos(eventData.position).x;
			transform.position = pos;
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if(dragged == true)
		{
			Drop();
		}
	}

	/// <summary>
	/// Public so other code can release the trampoline without an end-drag event.
	/// </summary>
	public void Drop()
	{
		dragged = false;
	}

	private Vector3 GetWorldPos(Vector3 vector)
	{
		// Using the trampoline's own screen depth converts the pointer onto the trampoline's plane
		// rather than the near clip plane.
		vector.z = Camera.main.WorldToScreenPoint(gameObject.transform.position).z;
		vector = Camera.main.ScreenToWorldPoint(vector);
		return vector;
	}
}
