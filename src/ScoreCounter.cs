/*
 * Keeps the score for a round in one scene-wide instance, set in Awake and cleared in OnDestroy.
 * Its static methods do nothing, or return defaults, while no instance exists. UpdateCounter
 * applies the current multiplier, clamps the total, refreshes the text, punches it with a DOTween
 * scale and pushes the total to LocalPlayer. It also records the applied amount in lastAddedScore,
 * which the notification methods display, so those methods should be called after the
 * UpdateCounter they describe. Multiplier changes fire an animator trigger named after the enum
 * value, and flash prefabs are loaded from Resources by names built from that value.
 */
using UnityEngine;
using DG.Tweening;

public class ScoreCounter : MonoBehaviour {

	private static ScoreCounter instance = null;

	public Animator multiplierAnimator;

	private int count;
	private ScoreMultiplier multiplier = ScoreMultiplier.x1;
	private bool allowNegativeScore;

	private UnityEngine.UI.Text counterText;
	private RectTransform counterTextRect;
	private DG.Tweening.Tween scoreTextBounce;
	private int lastAddedScore;

	
	

	private void Awake () {		
		instance = this;
		// A Text component must exist on this object or a child; otherwise counterText is null and
		// the next line throws.
		counterText = GetComponentInChildren<UnityEngine.UI.Text>();
		counterTextRect = counterText.gameObject.GetComponent<RectTransform>();
	}


	/// <summary>
	/// Puts the multiplier back to x1 without firing the animator trigger, and leaves
	/// lastAddedScore and allowNegativeScore unchanged.
	/// </summary>
	public static void Reset () {
		if (instance != null) {
			instance.count = 0;
			instance.multiplier = ScoreMultiplier.x1;
			instance.SetCounterText();
		}
	}

	public static void AllowNegativeScore (bool allow) {
		if (instance != null) {
			instance.allowNegativeScore = allow;
		}
	}

	/// <summary>
	/// Example: amount 5 at x3 adds 15. With count 10 and amount -5 at x3, the total becomes -5 and
	/// is clamped to 0 unless negatives are allowed, while lastAddedScore still keeps -15.
	/// </summary>
	public static void UpdateCounter (int amount, bool ignoreMultiplier = false, bool dontBounceCounter = false) {
		if (instance != null) {			
			if (!ignoreMultiplier) {
				amount *= (int)instance.multiplier;
			}

			instance.lastAddedScore = amount;
			
			instance.count += amount;
			if (instance.count < 0 && !instance.allowNegativeScore) {
				instance.count = 0;
			}
			instance.SetCounterText();
			if (!dontBounceCounter) {
				instance.BounceCounterText();
			}

			// Pushes the clamped running total, not the amount just added.
			LocalPlayer.SetGameScore(instance.count);
		}
	}

	public static int GetCount () {
		if (instance != null) {
			return instance.count;
		}
		return 0;
	}


	/// <summary>
	/// Steps x1 to x2 to x3; from x3 the value 4 is not a defined ScoreMultiplier, so the call does
	/// nothing.
	/// </summary>
	public static void IncreaseMultiplier (bool showNotification, MessagePosition position = MessagePosition.Mid, float customMessagePosition = 0) {
		if (instance != null) {
			int newMult = GetMultiplierAsInteger() + 1;
			if (System.Enum.IsDefined(typeof(ScoreMultiplier), newMult)) {
				SetMultiplier((ScoreMultiplier)newMult, showNotification, position, customMessagePosition);
			}
		}
	}

	/// <summary>
	/// Setting the current value again does nothing, so there is no repeated notification or
	/// trigger. The trigger name is the enum name, such as "x2", so the animator needs triggers
	/// named "x1", "x2" and "x3"; the notification appears only for x2 and x3.
	/// </summary>
	public static void SetMultiplier (ScoreMultiplier newMultiplier, bool showNotification = false, MessagePosition position = MessagePosition.Mid, float customPosition = 0) {
		if (instance != null) {
			if (newMultiplier != instance.multiplier) {
				instance.multiplier = newMultiplier;             
				if (newMultiplier != ScoreMultiplier.x1 && showNotification) {
					MiniGameUI.ShowMultiplier(newMultiplier, position, customPosition);
				}
				instance.multiplierAnimator.SetTrigger(newMultiplier.ToString());
			}
		}
	}

	public static ScoreMultiplier GetMultiplier () {
		if (instance != null) {
			return instance.multiplier;
		}
		return ScoreMultiplier.x1;
	}

	public static int GetMultiplierAsInteger () {
		return (int)GetMultiplier();
	}

	

	private void SetCounterText () {
		counterText.text = count.ToString();
	}

	/// <summary>
	/// Kill(true) completes the running punch first, so the scale snaps back to rest before a new
	/// punch (0.2 of full size, 0.5 s, 10 vibrations) starts from it.
	/// </summary>
	private void BounceCounterText () {
		if (scoreTextBounce != null && scoreTextBounce.IsPlaying()) {
			scoreTextBounce.Kill(true);
		}
		scoreTextBounce = counterTextRect.DOPunchScale(Vector3.one * 0.2f, 0.5f, 10, 1);
	}
	

	/// <summary>
	/// Shows lastAddedScore rather than a passed value, using the negative prefab when it is below
	/// zero and the current multiplier's prefab otherwise; the object is destroyed after 2 seconds.
	/// </summary>
	public static void ShowScoreNotificationAtPosition (Vector3 worldPosition, ScoreTextSize textSize = ScoreTextSize.Medium) {
		if (instance != null) {
			GameObject newScoreNotif = instance.LoadScoreNotificationObject(instance.lastAddedScore < 0);

			RectTransform flashRect = newScoreNotif.GetComponent<RectTransform>();
			flashRect.anchoredPosition3D = MiniGameUI.WorldPositionToCanvasPosition(worldPosition);

			UnityEngine.UI.Text flashText = newScoreNotif.GetComponentInChildren<UnityEngine.UI.Text>();
			flashText.text = instance.lastAddedScore.ToString();
			flashText.fontSize = (int)textSize;

			Destroy(newScoreNotif, 2);
		}
	}
	
	/// <summary>
	/// The score is multiplied here, and the ticker gets the same flag to pick its prefab. When
	/// ticking ends, ScoreTicker calls UpdateCounter with ignoreMultiplier true, so the multiplier
	/// is applied only once. Returns null when there is no instance.
	/// </summary>
	public static ScoreTicker ShowScoreTickerAtPosition (Vector3 worldPosition, int score, bool ignoreMultiplier, ScoreTextSize textSize = ScoreTextSize.Medium, bool destroyOnComplete = true) {
		ScoreTicker st = null;
		if (instance != null) {
			if (!ignoreMultiplier) {
				score *= (int)instance.multiplier;
			}

			st = ScoreTicker.Create(MiniGameUI.ScoresAndNotificationsGroup, ignoreMultiplier);		
			st.rectTransform.anchoredPosition3D = MiniGameUI.WorldPositionToCanvasPosition(worldPosition);
			st.SetTextSize(textSize);
			st.destroyOnComplete = destroyOnComplete;
			st.TickScore(score);
		}
		return st;
	}

	public static void ShowBonusNotification (string label, MessagePosition positon = MessagePosition.Mid, float customMessagePosition = 0) {
		if (instance != null) {
			MiniGameUI.ShowBonus(label, instance.lastAddedScore, positon, customMessagePosition);
		}
	}


	/// <summary>
	/// The score is copied now, so the second flash 0.6 s later shows this call's value even if
	/// UpdateCounter runs in between.
	/// </summary>
	public static void ShowMessageAndScoreAtPosition (Vector3 worldPosition, string message, bool longDuration = false, ScoreTextSize textSize = ScoreTextSize.Medium) {
		if (instance != null) {
			int score = instance.lastAddedScore;
			ShowMessageAtPosition(worldPosition, message, score < 0, longDuration, textSize);

			// Show the score after a delay
			instance.WaitAndThen(0.6f, () => {
				ShowMessageAtPosition(worldPosition, score.ToString(), score < 0, longDuration, textSize);
			});
		}
	}
	
	public static void ShowMessageAtPosition (Vector3 worldPosition, string message, bool isNegativeMessage, bool longDuration = false, ScoreTextSize textSize = ScoreTextSize.Medium) {
		if (instance != null) {
			GameObject newScoreNotif = instance.LoadScoreNotificationObject(isNegativeMessage);
            RectTransform flashRect = newScoreNotif.GetComponent<RectTransform>();
			flashRect.anchoredPosition3D = MiniGameUI.WorldPositionToCanvasPosition(worldPosition);

			UnityEngine.UI.Text flashText = newScoreNotif.GetComponentInChildren<UnityEngine.UI.Text>();
			flashText.text = message;
			flashText.fontSize = (int)textSize;
		
			if (longDuration) {
				// Replaces the prefab's default animation with the state "ScoreFlashSlow"; the
				// object is still destroyed after 2 seconds.
				newScoreNotif.GetComponent<Animator>().Play("ScoreFlashSlow");
			}

			Destroy(newScoreNotif, 2);
		}
	}

	/// <summary>
	/// Works like ShowMessageAtPosition, but the prefab colour follows colorFromMultiplier instead
	/// of the current multiplier.
	/// </summary>
	public static void ShowCustomMessageAtPosition (Vector3 worldPosition, string message, bool isNegativeMessage, bool longDuration = false, ScoreTextSize textSize = ScoreTextSize.Medium, ScoreMultiplier colorFromMultiplier = ScoreMultiplier.x1) {
		if (instance != null) {
			GameObject newScoreNotif;
			if (isNegativeMessage) {
				newScoreNotif = Instantiate(Resources.Load("MiniGameUI/ScoreFlash_Negative"), MiniGameUI.ScoresAndNotificationsGroup, false) as GameObject;					
			} else {
				newScoreNotif = Instantiate(Resources.Load("MiniGameUI/ScoreFlash_" + colorFromMultiplier.ToString()), MiniGameUI.ScoresAndNotificationsGroup, false) as GameObject;					
			}

			RectTransform flashRect = newScoreNotif.GetComponent<RectTransform>();
			flashRect.anchoredPosition3D = MiniGameUI.WorldPositionToCanvasPosition(worldPosition);

			UnityEngine.UI.Text flashText = newScoreNotif.GetComponentInChildren<UnityEngine.UI.Text>();
			flashText.text = message;
			flashText.fontSize = (int)textSize;
		
			if (longDuration) {
				newScoreNotif.GetComponent<Animator>().Play("ScoreFlashSlow");
			}

			Destroy(newScoreNotif, 2);
		}
	}

	/// <summary>
	/// Loads "MiniGameUI/ScoreFlash_Negative" or "MiniGameUI/ScoreFlash_" plus the multiplier name,
	/// such as "ScoreFlash_x2", and instantiates it under ScoresAndNotificationsGroup, keeping its
	/// local layout.
	/// </summary>
	private GameObject LoadScoreNotificationObject (bool scoreIsNegative) {
		if (scoreIsNegative) {
			return Instantiate(Resources.Load("MiniGameUI/ScoreFlash_Negative"), MiniGameUI.ScoresAndNotificationsGroup, false) as GameObject;					
		}
		return Instantiate(Resources.Load("MiniGameUI/ScoreFlash_" + multiplier.ToString()), MiniGameUI.ScoresAndNotificationsGroup, false) as GameObject;					
	}

	/// <summary>
	/// Clearing instance turns later static calls into no-ops, and the punch is killed without
	/// completing.
	/// </summary>
	private void OnDestroy () {
		instance = null;
		if (scoreTextBounce != null && scoreTextBounce.IsPlaying()) {
			scoreTextBounce.Kill(false);
		}
	}
}
