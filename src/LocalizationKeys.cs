/// <summary>
/// The texts Localization can give. A text taunt's tauntText holds one of these names (the last
/// four), which AvatarSpeechBubbleAnimator parses back into a key.
/// </summary>
public enum LocalizationKeys
{
    INVALID,
    UnlockButton,
    SinglePlayerSelectButton,
    TimerSelectGame,
    TimerGameStart,
    BackLabel,
    Hello,
    GoodLuck,
    WellPlayed,
    Oops
}
