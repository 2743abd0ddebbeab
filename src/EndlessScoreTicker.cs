/*
 * Shows a UI counter at a world position that rises each second by a per-second rate, or falls for
 * a negative rate, until StopCounting is called, and then settles the total. Create spawns the
 * prefab and stores the rate, the multiplier mode and whether each gain goes to ScoreCounter live.
 * It then calls Init, which picks the visible text. Start launches TickScores, which carries the
 * total into OnComplete or OnFail. Both punch-scale the ticker, settle the total with
 * ScoreCounter, fade the text and destroy the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EndlessScoreTicker : MonoBehaviour
{
	public RectTransform rectTransform;
	public Text[] scoreTexts;

	Text currentScoreText;

	int scorePerSecond;
	int currentScorePerSecond;
	MultiplierHandling multiplierHandling;

	int currentScore;

	bool stopCounting;

	bool alsoTickMainScoreCounter;

	bool successful = true;

	public static EndlessScoreTicker Create (int baseScorePerSecond, MultiplierHandling multiplierHandling, Vector3 worldPosition, bool tickScoreCounterToo = false)
	{
		GameObject instance = (GameObject)Instantiate(Resources.Load("MiniGameUI/EndlessScoreTicker"), MiniGameUI.ScoresAndNotificationsGroup, false);

		EndlessScoreTicker ticker = instance.GetComponent<EndlessScoreTicker>();
		ticker.rectTransform.anchoredPosition = MiniGameUI.WorldPositionToCanvasPosition(worldPosition);
		ticker.scorePerSecond = baseScorePerSecond;
		ticker.multiplierHandling = multiplierHandling;
		ticker.alsoTickMainScoreCounter = tickScoreCounterToo;
		ticker.Init();

		return ticker;
	}

	void Start ()
	{
		StartCoroutine(TickScores());
	}

	void Init ()
	{
		SetCurrentTextAndScorePerSecond();
	}

	void SetCurrentTextAndScorePerSecond ()
	{
		// Index 0 stays chosen when the rate is zero or negative, or when the multiplier matches
		// none of the cases, so scoreTexts[0] serves those; indices 1 to 3 match x1 to x3.
		int multiplierEnumIndex = 0;

		currentScorePerSecond = scorePerSecond;

		if (scorePerSecond > 0)
		{
			if (multiplierHandling == MultiplierHandling.Ignore)
			{
				multiplierEnumIndex = 1; // x1 is always the first UI score visible UI item, even if we ignore the current multiplier
			}
			else
			{
				switch (ScoreCounter.GetMultiplier())
				{
					case ScoreMultiplier.x1:
						multiplierEnumIndex = 1;
						break;
					case ScoreMultiplier.x2:
						multiplierEnumIndex = 2;
						currentScorePerSecond = scorePerSecond * 2;
						break;
					case ScoreMultiplier.x3:
						multiplierEnumIndex = 3;
						currentScorePerSecond = scorePerSecond * 3;
						break;
				}
			}
		}

		for (int i = 0; i < scoreTexts.Length; i++)
		{
			scoreTexts[i].gameObject.SetActive(i == multiplierEnumIndex);

			if (i == multiplierEnumIndex)
			{
				currentScoreText = scoreTexts[i];
				scoreTexts[i].text = currentScore.ToString();
			}
		}
	}

	IEnumerator TickScores ()
	{
		float elapsedTime = 0f;

		float score = 0;

		int discreteScore = 0;
		int lastDiscreteScore = 0;

		while (!stopCounting)
		{
			if (multiplierHandling == MultiplierHandling.UpdateWhenMultiplierChanges)
			{
				// In this mode the text and rate are picked again every frame, so a multiplier
				// change takes effect mid-second.
				SetCurrentTextAndScorePerSecond();
			}

			elapsedTime += Time.deltaTime;

			// Lerp clamps elapsedTime to 0..1, so this is the share of this second's rate earned
			// so far; with a rate of 10 and 0.46 s elapsed it gives 4.6, floored to 4.
			score = Mathf.Lerp(0f, currentScorePerSecond, elapsedTime);

			discreteScore = Mathf.FloorToInt(score);

			currentScoreText.text = (currentScore + discreteScore).ToString();

			if (alsoTickMainScoreCounter)
			{
				// Only the whole points gained since the last frame are forwarded, so over one
				// second ScoreCounter receives exactly the floored amount, in steps whose sign
				// matches the rate.
				if (currentScorePerSecond > 0 && discreteScore > lastDiscreteScore)
				{
					ScoreCounter.UpdateCounter(discreteScore - lastDiscreteScore, true, true);
				}
				else if (currentScorePerSecond < 0 && discreteScore < lastDiscreteScore)
				{
					ScoreCounter.UpdateCounter(discreteScore - lastDiscreteScore, true, true);
				}

				lastDiscreteScore = discreteScore;
			}


			if (elapsedTime >=1f)
			{
				elapsedTime --; // dont set elapsed time to 0 because sometime we miss a bit of a second
				// At this point score has been clamped to the full rate, so each completed second
				// banks exactly currentScorePerSecond.
				currentScore += Mathf.FloorToInt(score);
				score = 0;
				lastDiscreteScore = 0;
			}

			yield return null;
		}

		// Banks the partial second that was in progress when counting stopped.
		currentScore += Mathf.FloorToInt(score);

		if (successful)
		{
			OnComplete(currentScore);
		}
		else
		{
			OnFail(currentScore);
		}
	}

	void OnFail (int score)
	{
		Sequence seq = DOTween.Sequence();
		Vector3 punchScale = new Vector3(1f, 1f, 0) * 0.25f;
		seq.Append(rectTransform.DOPunchScale(punchScale, 0.25f, 10, 1f));

		// With live ticking the points are already in ScoreCounter, so failure takes them back
		// here; OnComplete adds the total only when live ticking was off.
		if (alsoTickMainScoreCounter)
		{
			seq.AppendCallback(() => ScoreCounter.UpdateCounter(-score, true, false));
		}

		seq.Append(currentScoreText.DOFade(0f, 0.75f));
		seq.AppendCallback(() => Destroy(gameObject));
		seq.Play();
	}

	void OnComplete (int score)
	{
		Sequence seq = DOTween.Sequence();
		Vector3 punchScale = new Vector3(1f, 1f, 0) * 0.25f;
		seq.Append(rectTransform.DOPunchScale(punchScale, 0.25f, 10, 1f));

		if (!alsoTickMainScoreCounter)
		{
			seq.AppendCallback(() => ScoreCounter.UpdateCounter(score, true, false));
		}

		seq.Append(currentScoreText.DOFade(0f, 0.75f));
		seq.AppendCallback(() => Destroy(gameObject));
		seq.Play();
	}

	/// <summary>
	/// Only raises flags; the coroutine sees them on its next frame and then settles.
	/// </summary>
	public void StopCounting (bool tickingSuccessful = true)
	{
		successful = tickingSuccessful;
		stopCounting = true;
	}

	public void SetPosition (Vector3 worldPosition)
	{
		rectTransform.anchoredPosition = MiniGameUI.WorldPositionToCanvasPosition(worldPosition);
	}
}
