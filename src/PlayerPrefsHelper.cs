/// <summary>
/// PlayerPrefs keys of the one-time hints. A hint shows while its stored int equals its Value (an
/// unset key reads 0), and seeing it stores Value + 1.
/// </summary>
public static class PlayerPrefsHelper
{
    public const string seenPeelInstructions = "seenPeelInstructions";
    public const int seenPeelInstructionsValue = 0;

    public const string seenHotDogInstructions = "seenHotDogInstructions";
    public const int seenHotDogInstructionsValue = 0;

    public const string hasClickedAvatar = "hasClickedAvatar";
    public const int hasClickedAvatarValue = 0;
}
