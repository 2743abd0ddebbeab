/*
 * Shows a countdown as a number and a radial fill. UpdateCountdown receives Countdown values, sets
 * the text, shows or hides the circle and records the target fraction. Update drains fillAmount
 * toward zero every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class CircleTimer : MonoBehaviour {
    public GameObject circleGameObject;
    public Sprite gameStartSprite;
    public Sprite gameSelectSprite;

    public Text infoText;
    public Text countdownUI;
    public Image circle;

    /// <summary>
    /// _total is the last non-zero totalTime, _target is currentTime/_total, and _adjust is how far
    /// the fill stood above that target.
    /// </summary>
    private short _total;
    private float _target;
    private float _adjust;

    void Start() {
        _target = 0;
        circle.fillAmount = 1;
        countdownUI.text = CountdownToString(0);
        circleGameObject.SetActive(false);
        if(infoText != null) {
            infoText.text = string.Empty;
        }
    }

    public void SetCircleSprite(bool isGameStart) {
        if(isGameStart) {
            circle.overrideSprite = gameStartSprite;
        } else {
            circle.overrideSprite = gameSelectSprite;
        }
    }

    /// <summary>
    /// Zero shows blank text instead of "0".
    /// </summary>
    private string CountdownToString(short newValue) {
        return (newValue != 0) ? newValue.ToString() : string.Empty;
    }

    public void UpdateCountdown(Countdown countdown) {
        // A new non-zero total starts the fill from full.
        if (countdown.totalTime != 0 && _total != countdown.totalTime) {
            circle.fillAmount = 1;
        }
        if (countdownUI != null) {
            countdownUI.text = CountdownToString(countdown.currentTime);
            if(countdown.currentTime == 0 && infoText != null) {
                infoText.text = string.Empty;
            }
            if (countdown.totalTime != 0) {
                _total = countdown.totalTime;
                // Negative times count as zero. Example: 8 of 10 gives 0.8.
                _target = Mathf.Max(0, countdown.currentTime) / (float)_total;
                _adjust = circle.fillAmount - _target;

                // Showing or hiding the circle also resets it to full, so it reappears full.
                if (countdown.currentTime > 0) {
                    if (!circleGameObject.activeSelf) {
                        circleGameObject.SetActive(true);
                        circle.fillAmount = 1;
                    }
                } else {
                    if (circleGameObject.activeSelf) {
                        circleGameObject.SetActive(false);
                        circle.fillAmount = 1;
                    }
                }
            }
        }
    }

    void Update() {
        // Drains a full circle in _total − _adjust seconds. Example: total 10, adjust 0 gives 0.1
        // per second; Clamp01 keeps the fill in 0..1.
        circle.fillAmount = Mathf.Clamp01(Mathf.MoveTowards(circle.fillAmount, 0, Time.deltaTime / (_total - _adjust)));
    }
}
