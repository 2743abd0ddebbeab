using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

/// <summary>
/// Values are the actual multiplication factors and are cast directly to int.
/// </summary>
public enum ScoreMultiplier { x1 = 1, x2 = 2, x3 = 3 }
/// <summary>
/// Values are font sizes in points.
/// </summary>
public enum ScoreTextSize { Small = 11, Medium = 14, Large = 17, ExtraLarge = 20, Huge = 24, XXL = 30 }

public class ScoreTicker : MonoBehaviour {

	public RectTransform rectTransform;
	public Text scoreText;
	public bool destroyOnComplete;

	private bool hasCompletedTicking = true;

	public static ScoreTicker Create (RectTransform parentGroup, bool ignoreMultiplier) {
		GameObject newScoreTicker = null;			
		// Colour follows the multiplier in use; ignoring it always yields the x1 look.
		switch (ignoreMultiplier ? ScoreMultiplier.x1 : ScoreCounter.GetMultiplier()) {
			case ScoreMultiplier.x2:
				newScoreTicker = Instantiate(Resources.Load("MiniGameUI/ScoreTicker_x2"), parentGroup, false) as GameObject;
				return newScoreTicker.GetComponent<ScoreTicker>();
			case ScoreMultiplier.x3:
				newScoreTicker = Instantiate(Resources.Load("MiniGameUI/ScoreTicker_x3"), parentGroup, false) as GameObject;
				return newScoreTicker.GetComponent<ScoreTicker>();
			default:
				newScoreTicker = Instantiate(Resources.Load("MiniGameUI/ScoreTicker_x1"), parentGroup, false) as GameObject;
				return newScoreTicker.GetComponent<ScoreTicker>();
		}
	}
	
	private void Update () {
		// Debug key: pressing T in a debug build starts a 100-point tick on every ticker.
		if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.T)) TickScore(100);

	}

	public bool HasComletedTicking () {
		return hasCompletedTicking;
	}

	public void SetTextSize (ScoreTextSize size) {
		scoreText.fontSize = (int)size;
	}
	
	/// <summary>
	/// Starting again while a tick is running runs both coroutines against the same text, and
	/// OnComplete adds the score twice.
	/// </summary>
	public void TickScore (int score) {
		hasCompletedTicking = false;  
		StartCoroutine(TickRoutine(score));
	}
	
	/// <summary>
	/// Counts up one per frame, so 300 points take 300 frames. A score of 0 or less skips the loop
	/// and completes immediately.
	/// </summary>
	private IEnumerator TickRoutine (int score) {
		for (int i = 1; i <= score; i++) {
			scoreText.text = i.ToString();
			yield return null;
		}

		OnComplete(score);
	}



	private IEnumerator AdvancedTickRoutine (int score, float maxDuration) {
		float timeStep = Time.smoothDeltaTime;
		float durationModifier = 1f;
		// Example: 600 points at 0.02 s per frame would take 12 s; with maxDuration 3 the modifier
		// is 0.25, so the routine yields on every fourth point.
		float unmodifiedDuration = score * timeStep;
			if (unmodifiedDuration > maxDuration) {
				durationModifier = maxDuration / unmodifiedDuration;
			}

		float yieldTimeCounter = 0;

		for (int i = 1; i <= score; i++) {
			scoreText.text = i.ToString();	

			// Count later, so that it will increment by 1 from 0
			yieldTimeCounter += durationModifier;

			// end early if we can add 2 or more score per frame
			if (i < score && yieldTimeCounter >= 1) {
				// Subtract here, so that if we would miss yielding because the counter is not quite 1, it will pass over into the start of the next tick
				yieldTimeCounter -= 1;

				// Wait for 1 timeStep  (normally is smoothDeltaTime unless you have weak devices)
				yield return new WaitForSeconds(timeStep);
			}				
		}	

		OnComplete(score);
	}

	private void OnComplete (int score) {
		Sequence sequence = DOTween.Sequence();

		// Punch the ticker
		Vector3 punch = new Vector3(1,1,0) * 0.25f;
		sequence.Append(rectTransform.DOPunchScale(punch, 0.25f));

		// Update score counter
		sequence.AppendCallback(() => {
			// The score was already multiplied when the tick started, so the multiplier is ignored
			// here.
			ScoreCounter.UpdateCounter(score, true, false);
		});

		// Allow the player to score while this is destroying
		sequence.AppendCallback(() => {
			// Set before the fade, so callers waiting on HasComletedTicking can continue without
			// waiting for the ticker to vanish.
			hasCompletedTicking = true;
		});

		if (destroyOnComplete) {
			// Fade
			sequence.Append(scoreText.DOFade(0, 0.75f));

			// Destroy
			sequence.AppendCallback(() => {
				Destroy(gameObject);
			});
		}

		sequence.Play();			
	}


	public void FadeAndDestroy () {
		Sequence sequence = DOTween.Sequence();

		// Fade
		sequence.Append(scoreText.DOFade(0, 0.75f));

		// Destroy
		sequence.AppendCallback(() => {
			Destroy(gameObject);
		});

		sequence.Play();	
	}
}
