/*
 * Shows the countdown number in a text label. At or below GameManager.OnGameSelectedCountdown, the
 * gradient switches to hurry colors and each update punches the label's scale.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CountdownTimer : MonoBehaviour
{
    public Text countdownUI;
    public GradientColor countdownGradientColor;
    public Color countdownNormalColor1;
    public Color countdownNormalColor2;
    public Color countdownHurryColor1;
    public Color countdownHurryColor2;

    void Start ()
    {
        DOTween.Init();
	}

    /// <summary>
    /// With a threshold of 5: 6 keeps the normal colors, 5 switches to the hurry colors and
    /// punches, and 0 shows empty text with no punch.
    /// </summary>
    public void UpdateCountdown(short newValue)
    {
        if (countdownUI != null)
        {
            countdownUI.text = CountdownToString(newValue);

            if (newValue > GameManager.OnGameSelectedCountdown)
            {
                countdownGradientColor.firstColor = countdownNormalColor1;
                countdownGradientColor.secondColor = countdownNormalColor2;
            }
            else
            {
                countdownGradientColor.firstColor = countdownHurryColor1;
                countdownGradientColor.secondColor = countdownHurryColor2;

                if (countdownUI.text.Length > 0)
                {
                    RectTransform countdownRect = countdownUI.GetComponent<RectTransform>();
                    // Completing any running tween first keeps punches from stacking, so each new
                    // punch starts from the label's settled scale.
                    countdownRect.DOKill(true);
                    countdownRect.transform.DOPunchScale(new Vector3(.5f, .5f, .5f), .3f, 4, 1.0f);
                }
            }
        }
    }

    private string CountdownToString(short newValue)
    {
        // Zero becomes an empty string, which hides the number.
        return newValue == 0 ? string.Empty : newValue.ToString();
    }
}
