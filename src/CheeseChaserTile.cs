using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One square of the generated map. While the map is hidden a tap traces it onto the route: the
/// route begins on the start tile and each next tile is an untraced neighbour of the last, no
/// diagonals.
/// </summary>
public class CheeseChaserTile : MonoBehaviour, IPointerDownHandler
{
	/// <summary>
	/// The traced route in order; the controller starts it anew each time it hides the map.
	/// </summary>
	public static List<CheeseChaserTile> tileList;

	public GameObject hole;
	public GameObject selected;
	public GameObject walked;

	private int x;
	private int y;
	private bool walkable;
	private bool hasStar;
	private bool isStart;
	private bool isGoal;
	/// <summary>
	/// The star, start or goal marker the map generator has just put under this tile.
	/// </summary>
	private GameObject marker;

	void Start ()
	{
		ShowTile ();
	}

	/// <summary>
	/// Takes the tile's column and row in the generator's tilemap, which tells whether it is a hole.
	/// </summary>
	public void Init (int x, int y)
	{
		this.x = x;
		this.y = y;
		walkable = CheeseChaserMapGen.instance.tilemap [x, y];

		hole.SetActive (false);
		selected.SetActive (false);
		walked.SetActive (false);
	}

	public void SetHasStar (bool hasStar)
	{
		this.hasStar = hasStar;
		TakeMarker (hasStar);
	}

	public void SetIsStart (bool isStart)
	{
		this.isStart = isStart;
		TakeMarker (isStart);
	}

	public void SetIsGoal (bool isGoal)
	{
		this.isGoal = isGoal;
		TakeMarker (isGoal);
	}

	private void TakeMarker (bool set)
	{
		if (set)
			marker = transform.GetChild (transform.childCount - 1).gameObject;
	}

	public bool IsGoal ()
	{
		return isGoal;
	}

	public bool IsWalkable ()
	{
		return walkable;
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		if (!CheeseChaserGameController.instance.inputEnabled || tileList == null || tileList.Contains (this))
			return;

		if (tileList.Count == 0 ? isStart : IsNextTo (tileList [tileList.Count - 1])) {
			tileList.Add (this);
			selected.SetActive (true);
			CheeseChaserAudioManager.instance.PlaySelect ();
		}
	}

	private bool IsNextTo (CheeseChaserTile tile)
	{
		return Mathf.Abs (tile.x - x) + Mathf.Abs (tile.y - y) == 1;
	}

	/// <summary>
	/// After the delay the mouse steps onto this tile; a star plays the next star sound.
	/// </summary>
	public void WalkWithDelay (float delay)
	{
		this.WaitAndThen (delay, () => {
			walked.SetActive (true);
			CheeseChaserAudioManager.instance.PlayWalk ();

			if (hasStar)
				CheeseChaserAudioManager.instance.PlayStar ();
		});
	}

	public void WalkBackWithDelay (float delay)
	{
		this.WaitAndThen (delay, () => {
			walked.SetActive (false);
			CheeseChaserAudioManager.instance.PlayWalk ();
		});
	}

	/// <summary>
	/// After the delay the tile leaves the route and is deselected.
	/// </summary>
	public void DeselectWithDelay (float delay)
	{
		this.WaitAndThen (delay, () => {
			tileList.Remove (this);
			DeselectTile ();
			CheeseChaserAudioManager.instance.PlayDeselect ();
		});
	}

	/// <summary>
	/// Clears the highlight only; the route list is left as it is.
	/// </summary>
	public void DeselectTile ()
	{
		selected.SetActive (false);
	}

	/// <summary>
	/// A hidden tile looks like any other: its hole and star no longer show, the start and goal
	/// still do.
	/// </summary>
	public void HideTile ()
	{
		hole.SetActive (false);

		if (hasStar)
			marker.SetActive (false);
	}

	public void ShowTile ()
	{
		hole.SetActive (!walkable);

		if (marker != null)
			marker.SetActive (true);
	}
}
