/*
 * A colour bet button. Toggle slides it up or down, records whether it is selected and reports the
 * colour bet to the controller. Static helpers map a wheel value to a colour, and Value gives each
 * colour's points.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class BettingColor : MonoBehaviour
{
    public BetColor color;
    RectTransform rectTfm;
    Vector2 downPos;
    Tween moveTween;
    bool isSelected;

    void Awake()
    {
        rectTfm = GetComponent<RectTransform>();
        // The anchored position at Awake becomes the down position that Toggle returns to.
        downPos = rectTfm.anchoredPosition;
    }

    public RectTransform GetRectTransform()
    {
        return rectTfm;
    }

    public void Toggle(bool up)
    {
        // Stops a tween that is still running, so quick repeated toggles don't overlap.
        if (moveTween != null && moveTween.IsPlaying())
            moveTween.Kill();

        const float offset = 70f;
        float yPos = up ? offset : downPos.y;
        Ease ease = up ? Ease.OutBack : Ease.InBack;
        moveTween = rectTfm.DOLocalMoveY(yPos, 0.2f).SetEase(ease);
        isSelected = up;

        SnakeWheelGameController.SetPlayerColorBet(color, isSelected);

        AudioCollection.PlaySoundFromCollection("ColorButton", 0);
    }

    /// <summary>
    /// 0 maps to Red, 4 or 5 to Yellow, and every other value to Green.
    /// </summary>
    public static BetColor GetBetColor(int wheelColorValue)
    {
        if (wheelColorValue == 0)
            return BetColor.Red;
        else if (wheelColorValue == 4 || wheelColorValue == 5)
            return BetColor.Yellow;
        else
            return BetColor.Green;
    }

    /// <summary>
    /// The same mapping, except that 6 also maps to Red.
    /// </summary>
    public static BetColor GetBetColor2(int wheelColorValue)
    {
        if (wheelColorValue == 6 || wheelColorValue == 0)
            return BetColor.Red;
        else if (wheelColorValue == 4 || wheelColorValue == 5)
            return BetColor.Yellow;
        else
            return BetColor.Green;
    }

    public void BounceAndShowMessage(string msg, Action onComplete)
    {
        // The message position is taken before the punch moves the button, half a world unit above
        // it.
        Vector3 msgPos = rectTfm.position + Vector3.up * 0.5f;
        var seq = DOTween.Sequence()
            .Append(rectTfm.DOPunchPosition(Vector3.up * -15f, duration: 0.75f))
            .InsertCallback(0.25f, () => ScoreCounter.ShowMessageAtPosition(msgPos, msg, isNegativeMessage: false, longDuration: true, textSize: ScoreTextSize.ExtraLarge))
            .AppendCallback(() => onComplete());

        seq.Play();
        AudioCollection.PlaySoundFromCollection("KaChing", 0);
    }

    /// <summary>
    /// Green is worth 5, Yellow 10, Red 20, and any other colour 0.
    /// </summary>
    public int Value
    {
        get
        {
            switch (color)
            {
                case BetColor.Green:
                    return 5;
                case BetColor.Yellow:
                    return 10;
                case BetColor.Red:
                    return 20;
                default:
                    return 0;
            }
        }
    }
}
