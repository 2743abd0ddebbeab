using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives the text shown for a LocalizationKeys value. The texts exist in English only, so that is
/// the current language whatever the device's; a key with no text gives its own name.
/// </summary>
public class Localization
{
    private static Localization instance = null;

    private readonly Dictionary<LocalizationKeys, string> texts = new Dictionary<LocalizationKeys, string>
    {
        { LocalizationKeys.UnlockButton, "Unlock" },
        { LocalizationKeys.SinglePlayerSelectButton, "Single Player" },
        { LocalizationKeys.TimerSelectGame, "Pick a game!" },
        { LocalizationKeys.TimerGameStart, "Game starts in" },
        { LocalizationKeys.BackLabel, "Back" },
        { LocalizationKeys.Hello, "Hello!" },
        { LocalizationKeys.GoodLuck, "Good luck!" },
        { LocalizationKeys.WellPlayed, "Well played!" },
        { LocalizationKeys.Oops, "Oops!" }
    };

    public static Localization Instance
    {
        get
        {
            if (instance == null)
                instance = new Localization();

            return instance;
        }
    }

    public SystemLanguage CurrentLanguage
    {
        get { return SystemLanguage.English; }
    }

    public string Localize(LocalizationKeys key)
    {
        string text;
        if (texts.TryGetValue(key, out text))
        {
            return text;
        }
        return key.ToString();
    }
}
