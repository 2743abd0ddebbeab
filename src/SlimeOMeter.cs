/*
 * Shows a 0 to 1 fill level by sliding the slime graphic between two anchored heights. Callers
 * move a target, and Update moves the shown value toward it at up to 1 per second; RaiseSlimeLevel
 * caps its raises at the share of game time elapsed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SlimeOMeter : MonoBehaviour {
    public RectTransform slime;

    static SlimeOMeter instance = null;

    Vector3 meterFullPosition = Vector3.up * 45;
    Vector3 meterEmptyPosition = Vector3.up * -150;
    float meterInterval;

    float targetPercentage;
    float currentPercentage;

    bool isFull;

    private void Awake() {
        instance = this;
        // 45 - (-150) gives 195, so half full sits at -150 + 97.5 = -52.5.
        meterInterval = meterFullPosition.y - meterEmptyPosition.y;
    }

    private void Update() {
        currentPercentage = Mathf.MoveTowards(currentPercentage, targetPercentage, 1 * Time.smoothDeltaTime);
        SetMeterTo(currentPercentage);
    }

    public static void UpdateTargetPercentage(float percentage) {
        if(instance != null) {
            instance.targetPercentage = Mathf.Clamp01(percentage);
        }
    }

    public static void RaiseSlimeLevel() {
        if (instance != null) {
            float maxHeight = TimeBar.GetElapsedTimePercentage();
            // Each raise adds one frame's time; with the target at 0.29, a step of 0.02 and 30% of
            // time elapsed, the result 0.31 is cut to 0.3.
            float updatedHeight = instance.targetPercentage + Time.smoothDeltaTime;

            if(updatedHeight > maxHeight) {
                instance.targetPercentage = maxHeight;
            }
            else {
                instance.targetPercentage = updatedHeight;
            }
        }
    }

    public static void FreezeSalivaSeaLevel() {
        if (instance != null) {
            // Holds the meter at the level shown now.
            instance.targetPercentage = instance.currentPercentage;
        }
    }

    public static void SetMeterToImmediate(float percentage) {
        if (instance != null) {
            SetMeterTo(percentage);
            // Setting both values keeps Update from animating away from the new level.
            instance.currentPercentage = percentage;
            instance.targetPercentage = percentage;
        }
    }

    static void SetMeterTo(float percentage) {
        if (instance != null) {
            percentage = Mathf.Clamp01(percentage);

            instance.slime.anchoredPosition = instance.meterEmptyPosition + Vector3.up * instance.meterInterval * percentage;
            int intPercentage = Mathf.RoundToInt(percentage * 100);

            // Full means the rounded percent is 100, so any clamped value of 0.995 or more counts.
            instance.isFull = (intPercentage == 100);
        }
    }

    public static bool IsFull() {
        return instance.isFull;
    }

    private void OnDestroy() {
        instance = null;
    }
}
