/*
 * Scene-wide UI hub for a mini-game, reachable through the static instance set in Awake and
 * cleared in OnDestroy. Static helpers let gameplay code convert world positions to canvas
 * coordinates and pop multiplier or bonus messages, doing nothing when no instance exists.
 * Instance methods toggle overlays, scoreboards and instruction panels, run the ticket award
 * ceremony (particles sized to the award, a counting label, then sounds), and handle restart or
 * exit, which in networked games only opens a host or client confirmation pop-up.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class MiniGameUI : MonoBehaviour {
	public static MiniGameUI instance = null;

	public RectTransform scoresAndNotifications;
	public Multiplier x2Multiplier;
	public Multiplier x3Multiplier;
	public Multiplier bonus;
	public RectTransform scoresAndMultpliersCanvasRect;

	public GameObject topBarObject;
	public GameObject clientReadyOverlay;
	public GameObject loadingThingy;
	public GameObject[] instructions;
	public GameObject notUnlockedGameOverlay;
    public GameObject playersAlreadyPlayingOverlay;
	public GameObject endGameOverlay;
	public GameObject multiplayerScoreBoard;

	public CircleTimer endScoreTimer;
	public CircleTimer notUnlockedWaitTimer;
    public CircleTimer playersAlreadyPlayingTimer;
	public List<AvatarMiniGameScore> endGameScoreEntrys;

	public GameObject ticketsMachineObj;
	public ParticleSystem ticketParticles;
	public ParticleSystem ticketShadowPartiles;
	public Text ticketCounterText;
	public RectTransform ticketCounterTextRect;

	public GameObject singlePlayerButtons;
	public GameObject gameScoreScrollView;
	public GameObject backButton;

	public GameObject singlePlayerScore;
	public GameObject singlePlayerHighScore;
	public Text singlePlayerScoreText;
	public Text singlePlayerHighScoreText;

	public GameObject highScoreGroup;
	public Text currentHighScore;

	public AudioSource ticketMachineAudio;
	Tween scoreTextBounce;

    public GameObject backButtonExitHostPopUp;
    public GameObject backButtonExitClientPopUp;

    void Awake () {
		instance = this;
		// The client-ready overlay starts visible only in networked games where the player owns
		// the required package; locked players get the not-unlocked overlay from
		// MiniGameController instead.
		if(GameManager.IsNetworkedGame() && PlayerMemory.HasIAPPackage(MiniGameData.Instance.GetIAPPackageRequiredForMiniGame(SceneManager.GetActiveScene().name))) {
			clientReadyOverlay.SetActive(true);
		} else {
			clientReadyOverlay.SetActive(false);
		}
	}

	// ----------------------------
	public static Vector3 WorldPositionToCanvasPosition(Vector3 worldPos) {
		if (instance != null) {
			// Viewport coordinates run from 0 to 1, starting at the bottom-left.
			Vector3 screenPoint = Camera.main.WorldToViewportPoint(worldPos);

			Vector2 screenSize = instance.scoresAndMultpliersCanvasRect.sizeDelta;
			// Example: canvas width 1000 and viewport x 0.75 give -500 + 750 = 250, i.e. 250 units
			// right of centre; viewport 0.5 maps to 0.
			float screenPointXRemapped = ((screenSize.x / -2) + (screenPoint.x * screenSize.x));
			float screenPointYRemapped = ((screenSize.y / -2) + (screenPoint.y * screenSize.y));

			// Assuming 0.5, 0.5 anchor point in rect transform
			return new Vector3 (screenPointXRemapped, screenPointYRemapped, 0f);
		} else {
			return Vector3.zero;
		}
	}

	public static RectTransform ScoresAndNotificationsGroup {
		get {
			if (instance != null) {
				return instance.scoresAndNotifications;
			}
			return null;
		}
	}

	public static void ShowMultiplier(ScoreMultiplier multiplier, MessagePosition msgPosition, float customPosition = 0f) {
		if (instance != null) {
			// Multiplier values other than x2 and x3 show no message but still play the sound.
			if (multiplier == ScoreMultiplier.x2) {
				instance.x2Multiplier.Show (msgPosition, customPosition);
			} else if (multiplier == ScoreMultiplier.x3) {
				instance.x3Multiplier.Show (msgPosition, customPosition);
			}
			AudioManager.Instance.PlaySFX ("Sfx/Multiplier");

		}
	}

    public static void ShowBonus(string label, int score, MessagePosition msgPosition, float customMessagePosition = 0f) {
        if (instance != null) {
			instance.bonus.Show (msgPosition, label, score, customMessagePosition);
			AudioManager.Instance.PlaySFX ("Sfx/Bonus");
		}
	}

	public void ShowAwaitClientScenesReady() {
		clientReadyOverlay.SetActive(true);
		loadingThingy.SetActive(true);
		SetInstructionsVisible(false);
	}

	public void SetLoadingThingVisible(bool isVisible) {
		loadingThingy.SetActive (isVisible);
	}

	public void SetClientReadyOverlayVisible(bool isVisible) {
		clientReadyOverlay.SetActive(isVisible);
	}

	public void SetEndGameOverlayVisible(bool isVisible) {
		endGameOverlay.SetActive(isVisible);
	}

	public void SetNotUnlockedGameOverlayVisible(bool isVisible) {
		notUnlockedGameOverlay.SetActive(isVisible);
	}

    public void SetPlayersAlreadyPlayingOverlayVisible(bool isVisible) {
        playersAlreadyPlayingOverlay.SetActive(isVisible);
    }


	public void SetTopBarVisible(bool isVisible) {
		topBarObject.SetActive (isVisible);
	}

	public void ShowEndGameMedalParticles() {
		// Indexes 0 to 2 are read unconditionally, so the list needs at least three entries.
		for (int i = 0; i < 3; i++) {
			if (endGameScoreEntrys [i].rankShineParticles != null) {
				endGameScoreEntrys [i].rankShineParticles.SetActive (true);
			}
		}
	}

	public void SetTicketsMachineVisible(bool isVisible) {
		ticketsMachineObj.SetActive (isVisible);
	}

	public void SetInstructionsVisible(bool isVisible) {
		for (int i = 0; i < instructions.Length; i++) {
			instructions [i].SetActive (isVisible);
		}
	}

	public void SetSinglePlayerButtonsVisible(bool isVisible) {
		singlePlayerButtons.SetActive (isVisible);
	}

	public void SetMultiplayerScoreboardVisible(bool isVisible) {
		multiplayerScoreBoard.SetActive (isVisible);
	}

	public void SetSinglePlayerScoreVisible(bool isVisible) {
		singlePlayerScore.SetActive(isVisible);
	}

	public void SetSinglePlayerHighScoreVisible(bool isVisible) {
		singlePlayerHighScore.SetActive (isVisible);
	}

	public void UpdateInstruction(int instruction) {
		for (int i = 0; i < instructions.Length; i++) {
			// Shows only the panel at the given index; an out-of-range index hides them all.
			instructions [i].SetActive (i == instruction);
		}
	}

	public void ShowAwardTicketsCeremony(int ticketsRecieved) {
		if (SceneManager.GetActiveScene ().name.StartsWith ("MiniGame_")) {
			// Example: with a maximum of 100, 50 tickets give floor(1.5) = 1 second and 100
			// tickets give 3; the result never drops below 1.
			float particleDuration = Mathf.Max (Mathf.FloorToInt((float)ticketsRecieved / (float)MiniGameData.Instance.maxTicketsRecieved * 3f), 1f);
			// Rate times duration is tickets + 1, so 50 tickets over 1 second emit at 51 per
			// second.
			float particleRate = (ticketsRecieved + 1) / particleDuration;

			Debug.Log ("ticketsRecieved: " + ticketsRecieved);
			Debug.Log ("particleDuration: " + particleDuration);

			var ticketsMain = ticketParticles.main;
			ticketsMain.duration = particleDuration;

			var ticketsEmission = ticketParticles.emission;
			ticketsEmission.rateOverTime = particleRate;

			// The module structs write through to their particle system, so the same variables can
			// be reused for the shadow system.
			ticketsMain = ticketShadowPartiles.main;
			ticketsMain.duration = particleDuration;

			ticketsEmission = ticketShadowPartiles.emission;
			ticketsEmission.rateOverTime = particleRate;

			StartCoroutine (TicketAwardRoutine (ticketsRecieved));
		}
	}

	IEnumerator TicketAwardRoutine(int ticketsRecieved) {
		yield return new WaitForSeconds (2f);
		SetTicketsMachineVisible (true);
		ticketMachineAudio.Play ();
		// Counting time grows by 0.01 second per ticket: 50 tickets count for 1 second.
		float countDuration = 0.5f + ((float)ticketsRecieved * 0.01f);
		int currentValue = 0;
		int lastValue = 0;
		float procentage = 0f;

		while (countDuration > 0f) {
			// Each frame closes the fraction dt/remaining of the gap to 1, so the count speeds up
			// near the end; once remaining drops below dt, t exceeds 1 and Lerp clamps to 1.
			procentage = Mathf.Lerp (procentage, 1, Time.deltaTime / countDuration);
			currentValue = Mathf.FloorToInt(procentage * ticketsRecieved);
			// The label changes and bounces only when the whole-ticket value changes.
			if (currentValue != lastValue) {
				ticketCounterText.text = currentValue.ToString ();
				BounceTicketCounterText ();
				lastValue = currentValue;
			}
			countDuration -= Time.deltaTime;
			yield return null;
			// Leaving the mini-game scene ends the routine, skipping the final label, sounds and
			// particles.
			if (!SceneManager.GetActiveScene ().name.StartsWith ("MiniGame_")) {
				yield break;
			}
		}
		// Sets the exact total in case flooring stopped the count short.
		ticketCounterText.text = ticketsRecieved.ToString ();
		ticketMachineAudio.Stop ();
		AudioManager.Instance.PlaySFX ((AudioClip)Resources.Load ("Sfx/TicketMachineKaChing"));
		ticketParticles.Play ();
		ticketShadowPartiles.Play ();
		// The clip whose length is nearest the particle duration makes the sound last about as
		// long as the burst.
		AudioManager.Instance.PlaySFX (GetTicketSfxBestMatchingLength (ticketParticles.main.duration));
	}

	AudioClip GetTicketSfxBestMatchingLength(float seconds) {
		AudioClip[] ticketAudioClips = Resources.LoadAll<AudioClip>("Sfx/Tickets");
		AudioClip closestMatch = null;
		// Ties keep the earlier clip, and an empty folder returns null.
		float closestMatchDifference = 0f;

		for (int i = 0; i < ticketAudioClips.Length; i++) {
			if (closestMatch == null) {
				closestMatch = ticketAudioClips [i];
				closestMatchDifference = Mathf.Abs (seconds - ticketAudioClips [i].length);
			} else {
				float currentDifference = Mathf.Abs (seconds - ticketAudioClips [i].length);
				if (currentDifference < closestMatchDifference) {
					closestMatch = ticketAudioClips [i];
					closestMatchDifference = currentDifference;
				}
			}
		}
		return closestMatch;
	}

	void BounceTicketCounterText() {
		// Completing the running punch resets the scale before the next one starts, so punches
		// never stack.
		if (scoreTextBounce != null && scoreTextBounce.IsPlaying ()) {
			scoreTextBounce.Kill (true);
		}
		scoreTextBounce = ticketCounterTextRect.DOPunchScale (Vector3.one * 0.2f, 0.5f, 10, 1f);
	}

	void OnDestroy() {
		instance = null;
	}

	public void SetSinglePlayerBackButtonVisible(bool isVisible) {
		if (isVisible) {
			backButton.SetActive (true);
			gameScoreScrollView.SetActive (false);
		} else {
			backButton.SetActive (false);
			gameScoreScrollView.SetActive (true);
		}
	}

	public void ShowSinglePlayerCurrentHighScore() {
		highScoreGroup.SetActive (true);
		string activeScene = SceneManager.GetActiveScene ().name;
		currentHighScore.text = PlayerMemory.HighScores.GetHighScoreForMiniGame (activeScene).ToString();
	}
	
	public void RestartMiniGame() {
		SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
	}

	public void ExitMiniGame(bool earlyExit = false) {
		// Networked exits only flag the return and show the pop-up; no scene is loaded here.
		if (GameManager.IsNetworkedGame ()) {
			GameManager.instance.returningFromGameSelection = true;
            if (NetworkServer.active) {
                backButtonExitHostPopUp.SetActive(true);
            } else {
                backButtonExitClientPopUp.SetActive(true);
            }
		} else {
			// A single-player early exit ends the game silently (earlyExit true) before notifying
			// the manager; every non-networked exit then loads game selection.
			if (earlyExit && GameManagerSinglePlayer.instance) {
				if (MiniGameController.Current) {
					MiniGameController.Current.EndGame(true);
				}
				GameManagerSinglePlayer.instance.MiniGameEarlyExit ();
			}
			SceneManager.LoadScene (Scenes.GameSelection);
		}
	}

    public void NetworkedGameExitToMenu() {
        LocalPlayer.PlayerInstance.Disconnect();
    }
}
