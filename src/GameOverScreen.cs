/*
 * Shows the game-over panel with the ScoreCounter total and punches the header. It then grows the
 * OK button in from zero scale after a one-second delay, making it interactable only when that
 * tween ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameOverScreen : MonoBehaviour
{
	public RectTransform header;
	public Text playerScore;
	public Text highScore;
	public Text ticketsEarned;
	public Button okButton;

	public void Show ()
	{
		gameObject.SetActive(true);

		playerScore.text = ScoreCounter.GetCount().ToString();

		header.DOPunchScale(Vector3.one * 0.3f, 1f, 15, 0f);

		RectTransform okButtonRect = okButton.GetComponent<RectTransform>();

		okButtonRect.DOScale(Vector3.zero, 0.5f).From().SetEase(Ease.OutBack).SetDelay(1f).OnComplete(() => okButton.interactable = true);
	}
}
