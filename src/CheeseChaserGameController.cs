/*
 * Runs the cheese-chasing mini game as a loop of levels. StartGame asks CheeseChaserMapGen for a
 * map sized by the current level, then runs a three-second countdown that ends by hiding the map
 * and enabling input. MakeAttempt reads the route held in the static CheeseChaserTile.tileList. A
 * route ending on the goal reveals the map and animates the walk, and any other route is rewound
 * tile by tile. A walk that reaches the goal scores by attempt count and builds the next level,
 * while one cut short at a non-walkable tile plays the fail feedback and resets the level. Every
 * coroutine polls stopCoroutine after each wait, so EndGame halts any pending steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheeseChaserGameController : MiniGameController
{
	public static CheeseChaserGameController instance;
	public float mapVisibleTime;
	/// <summary>
	/// Set only by ShowGeneratedMap and HideGeneratedMap.
	/// </summary>
	public bool isMapVisible;
	/// <summary>
	/// Cleared while the map is shown or a route is animating, and set again by HideGeneratedMap or
	/// at the end of a rewind.
	/// </summary>
	public bool inputEnabled;
	/// <summary>
	/// Polled by every coroutine here after each wait. EndGame sets it so pending countdowns, walks
	/// and resets stop without acting, and StartGame clears it.
	/// </summary>
	public bool stopCoroutine;

	/// <summary>
	/// Starts at 1 and rises by one per solved map. Values above 16 reuse the level 16 layout.
	/// </summary>
	private int level = 1;
	/// <summary>
	/// Counts finished walks on the current map, with rewinds excluded. It picks the score tier and
	/// is reset to 0 only when the goal is reached.
	/// </summary>
	private int attempts;
	/// <summary>
	/// Guards MakeAttempt, so calls made outside a running game are ignored.
	/// </summary>
	private bool gameIsRunning;

	protected override void Awake ()
	{
		base.Awake ();

		// Only the first controller registers itself, and OnDestroy clears the reference.
		if (!instance)
			instance = this;

		gameDuration = CheeseChaserConstants.gameDuration;
	}

	protected override void Start ()
	{
		base.Start ();
	}

	public override void StartGame ()
	{
		base.StartGame ();

		TimeBar.StartCountDown (gameDuration);

		GenerateNewMap (level);

		gameIsRunning = true;
		// Clearing the flag after GenerateNewMap is enough, because the countdown it started first
		// checks the flag only after its one-second wait.
		stopCoroutine = false;
	}

	public override void EndGame (bool earlyExit = false)
	{
		base.EndGame (earlyExit);

		gameIsRunning = false;
		stopCoroutine = true;
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		// The route list is static and outlives this object, so it is cleared together with
		// instance.
		CheeseChaserTile.tileList = null;
		instance = null;
	}

	// Update is called once per frame
	void Update ()
	{
	}

	private void GenerateNewMap (int level)
	{
		// Arguments are width, height, hole count and star count. For example, level 5 asks for a
		// 4 by 5 grid with 4 holes and 2 stars. The star count is 1 for levels 1 to 4, 2 for
		// levels 5 to 8 and 3 from level 9 on.
		switch (level) {
		case 1:
			CheeseChaserMapGen.instance.InitLevel (3, 4, 2, 1);
			break;
		case 2:
			CheeseChaserMapGen.instance.InitLevel (3, 4, 3, 1);
			break;
		case 3:
			CheeseChaserMapGen.instance.InitLevel (3, 4, 3, 1);
			break;
		case 4:
			CheeseChaserMapGen.instance.InitLevel (3, 4, 4, 1);
			break;
		case 5:
			CheeseChaserMapGen.instance.InitLevel (4, 5, 4, 2);
			break;
		case 6:
			CheeseChaserMapGen.instance.InitLevel (4, 5, 5, 2);
			break;
		case 7:
			CheeseChaserMapGen.instance.InitLevel (4, 5, 5, 2);
			break;
		case 8:
			CheeseChaserMapGen.instance.InitLevel (4, 5, 6, 2);
			break;
		case 9:
			CheeseChaserMapGen.instance.InitLevel (5, 7, 6, 3);
			break;
		case 10:
			CheeseChaserMapGen.instance.InitLevel (5, 7, 7, 3);
			break;
		case 11:
			CheeseChaserMapGen.instance.InitLevel (5, 7, 7, 3);
			break;
		case 12:
			CheeseChaserMapGen.instance.InitLevel (5, 7, 8, 3);
			break;
		case 13:
			CheeseChaserMapGen.instance.InitLevel (6, 8, 8, 3);
			break;
		case 14:
			CheeseChaserMapGen.instance.InitLevel (6, 8, 9, 3);
			break;
		case 15:
			CheeseChaserMapGen.instance.InitLevel (6, 8, 9, 3);
			break;
		case 16:
			CheeseChaserMapGen.instance.InitLevel (6, 8, 10, 3);
			break;
		default:
			CheeseChaserMapGen.instance.InitLevel (6, 8, 10, 3);
			break;
		}

		// StartCoroutine runs the countdown only up to its first wait in this call, so input is
		// switched off here and stays off until CountDown(0).
		StartCoroutine (LevelCountDown ());

		inputEnabled = false;
	}

	/// <summary>
	/// Shows 3, 2 and 1 one second apart, then calls CountDown(0), which hides the map and enables
	/// input. A stop request between steps ends it before the map is hidden.
	/// </summary>
	IEnumerator LevelCountDown ()
	{
		CountDown (3);
		yield return new WaitForSeconds (1);

		if (stopCoroutine)
			yield break;

		CountDown (2);
		yield return new WaitForSeconds (1);

		if (stopCoroutine)
			yield break;

		CountDown (1);
		yield return new WaitForSeconds (1);

		if (stopCoroutine)
			yield break;

		CountDown (0);
	}

	/// <summary>
	/// Values 1 to 3 show the number at the screen centre with the first countdown sound. 0 plays
	/// the second sound and hides the map, and any other value does nothing.
	/// </summary>
	private void CountDown (int sec)
	{
		switch (sec) {
		case 1:
			ScoreCounter.ShowCustomMessageAtPosition (Vector3.zero, "" + sec, false, false, ScoreTextSize.Huge, ScoreMultiplier.x1);

			CheeseChaserAudioManager.instance.PlayCountDown1 ();
			break;
		case 2:
			ScoreCounter.ShowCustomMessageAtPosition (Vector3.zero, "" + sec, false, false, ScoreTextSize.Huge, ScoreMultiplier.x1);

			CheeseChaserAudioManager.instance.PlayCountDown1 ();
			break;
		case 3:
			ScoreCounter.ShowCustomMessageAtPosition (Vector3.zero, "" + sec, false, false, ScoreTextSize.Huge, ScoreMultiplier.x1);

			CheeseChaserAudioManager.instance.PlayCountDown1 ();
			break;
		case 0:
			CheeseChaserAudioManager.instance.PlayCountDown2 ();

			HideGeneratedMap ();

			break;
		}
	}

	public void MakeAttempt ()
	{
		if (!gameIsRunning)
			return;

		// A null or empty route has nothing to check, so the call is ignored.
		if (CheeseChaserTile.tileList == null || (CheeseChaserTile.tileList != null && CheeseChaserTile.tileList.Count == 0))
			return;

		// Success
		if (CheeseChaserTile.tileList [CheeseChaserTile.tileList.Count - 1].IsGoal ()) {
			// Only routes that end on the goal count as attempts; the rest are rewound without a
			// charge.
			attempts++;
			inputEnabled = false;

			ShowGeneratedMap ();

			// Copies tiles in order up to and including the first non-walkable one, so a route
			// through a hole is cut there. For example, A, B, hole, D, goal gives A, B, hole.
			List<CheeseChaserTile> newTileList = new List<CheeseChaserTile> ();

			for (int i = 0; i < CheeseChaserTile.tileList.Count; i++) {
				if (CheeseChaserTile.tileList [i].IsWalkable ()) {
					newTileList.Add (CheeseChaserTile.tileList [i]);
				} else {
					newTileList.Add (CheeseChaserTile.tileList [i]);
					break;
				}
			}

			StartCoroutine (WalkRouteCoroutine (newTileList));
		} else {
			StartCoroutine (RewindCurrentRoute (CheeseChaserTile.tileList));
		}
	}

	IEnumerator WalkRouteCoroutine (List<CheeseChaserTile> route)
	{
		float time = 0;

		foreach (CheeseChaserTile t in route) {
			// Each tile starts 0.2 s after the previous one. For 5 tiles the delays run from 0.2
			// to 1.0 s, and the wait below lasts 1.1 s.
			time += 0.2f;
			t.WalkWithDelay (time);
		}

		yield return new WaitForSeconds (time + 0.1f);

		if (stopCoroutine)
			yield break;

		// The goal is last only when no non-walkable tile cut the route.
		if (route [route.Count - 1].IsGoal ()) {
			
			CheeseChaserAudioManager.instance.PlaySuccess ();

			// Full levelScore on the first attempt, one attemptScoreReduction less on the second,
			// and two less on the third or any later attempt.
			if (attempts == 1) {
				ScoreCounter.UpdateCounter (CheeseChaserConstants.levelScore, false, false);
				ScoreCounter.ShowCustomMessageAtPosition (Vector3.zero, "First attempt!", false, false, ScoreTextSize.XXL, ScoreMultiplier.x1);
			} else if (attempts == 2) {
				ScoreCounter.UpdateCounter (CheeseChaserConstants.levelScore - CheeseChaserConstants.attemptScoreReduction, false, false);
			} else {
				ScoreCounter.UpdateCounter (CheeseChaserConstants.levelScore - (2 * CheeseChaserConstants.attemptScoreReduction), false, false);
			}

			// Emptying the route makes MakeAttempt ignore calls until HideGeneratedMap gives the
			// new map a fresh list.
			CheeseChaserTile.tileList.Clear ();

			level++;
			attempts = 0;

			yield return new WaitForSeconds (0.5f);

			if (stopCoroutine)
				yield break;

			GenerateNewMap (level);
		}
		// Out of bounds or wall
		else {
			
			CheeseChaserAudioManager.instance.PlayFail ();
			ScoreCounter.ShowCustomMessageAtPosition (Vector3.zero, "Whoopsy daisy!", true, true, ScoreTextSize.XXL, ScoreMultiplier.x1);
			// attempts is kept, so the next successful walk on this map scores lower.
			StartCoroutine (ResetCurrentLevelCoroutine (route));
		}

		// Normalize cheese star
		CheeseChaserAudioManager.instance.star = 1;

		// Normalize cheese pitch
		CheeseChaserAudioManager.instance.selectPitch = 1f;
	}

	IEnumerator RewindCurrentRoute (List<CheeseChaserTile> route)
	{
		inputEnabled = false;

		float time = 0;

		// Counts down from Count - 1 to 0 so the last tile clears first, 0.075 s apart. With 4
		// tiles the last deselect starts at 0.3 s and input returns at 0.4 s.
		for (int i = route.Count; i > 0; i--) {
			time += 0.075f;
			route [i - 1].DeselectWithDelay (time);
		}

		yield return new WaitForSeconds (time + 0.1f);

		if (stopCoroutine)
			yield break;

		inputEnabled = true;
	}

	IEnumerator ResetCurrentLevelCoroutine (List<CheeseChaserTile> route)
	{
		// The one-second wait leaves the fail message and sound on their own before the walk-back
		// starts.
		yield return new WaitForSeconds (1);

		if (stopCoroutine)
			yield break;

		float time = 0;

		for (int i = route.Count; i > 0; i--) {
			time += 0.075f;
			route [i - 1].WalkBackWithDelay (time);
		}

		yield return new WaitForSeconds (time + 0.1f);

		if (stopCoroutine)
			yield break;

		// Deselects the whole submitted list, not just the walked part, before HideGeneratedMap
		// replaces it with an empty list and re-enables input.
		foreach (CheeseChaserTile t in CheeseChaserTile.tileList) {
			t.DeselectTile ();
		}

		HideGeneratedMap ();
	}

	public void HideGeneratedMap ()
	{
		foreach (CheeseChaserTile t in CheeseChaserMapGen.instance.generatedMap.Values) {
			t.HideTile ();
		}
		// Assigning a new list, rather than clearing the old one, starts the next route empty
		// without changing any list object still referenced elsewhere.
		CheeseChaserTile.tileList = new List<CheeseChaserTile> ();

		isMapVisible = false;
		inputEnabled = true;

	}

	public void ShowGeneratedMap ()
	{
		inputEnabled = false;
		isMapVisible = true;

		foreach (CheeseChaserTile t in CheeseChaserMapGen.instance.generatedMap.Values) {
			t.ShowTile ();
		}
	}
}
