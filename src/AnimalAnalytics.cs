/*
 * Reports player actions to analytics: store clicks and purchases, taunts, menu choices,
 * matchmaking results, game starts, scores and level-ups. Each static method builds its own event
 * name and parameters and hands them to AnalyticsBase, so no state is kept between calls. Some
 * events are also sent to Firebase Analytics. Several events add an IsMultiplayer flag, which is
 * read from GameManager at the moment of the call.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase.Analytics;

public class AnimalAnalytics : MonoBehaviour {
    #region store analytics

    /// <summary>
    /// Records the item's name and whether it was still locked when clicked.
    /// </summary>
    public static void OnClickedStoreItem(string itemName, bool isLocked) {
        var dict = new Dictionary<string, object>();
        dict.Add("Item", itemName);
        dict.Add("IsLocked", isLocked);
        AnalyticsBase.AnalyticsEvent("ClickedStoreItem", dict);
    }

    public static void OnPurchadedStoreItem(string itemName, int price) {
        var dict = new Dictionary<string, object>();
        dict.Add("Item", itemName);
        dict.Add("Price", price);
        AnalyticsBase.AnalyticsEvent("PurchadedStoreItem", dict);
    }

    #endregion

    public static void OnClickedTaunt(string tauntName) {
        AnalyticsBase.SimpleEvent("ClickedOnTaunt", "Taunt", tauntName);
    }

    /// <summary>
    /// This event goes to both AnalyticsBase and Firebase under the same name, as does the
    /// single-player one below.
    /// </summary>
    public static void OnClickedMultiplayer() {
        AnalyticsBase.SimpleEvent("ClickedOnMultiplayer");
        FirebaseAnalytics.LogEvent("ClickedOnMultiplayer");
    }

    public static void OnClickedSinglePlayer() {
        AnalyticsBase.SimpleEvent("ClickedOnSinglePlayer");
        FirebaseAnalytics.LogEvent("ClickedOnSinglePlayer");
    }

    /// <summary>
    /// IsMultiplayer reflects GameManager's networked state when the game starts, not the menu
    /// choice that led there.
    /// </summary>
    public static void OnMiniGameStarted(string gameName) {
        var dict = new Dictionary<string, object>();
        dict.Add("Game", gameName);
        dict.Add("IsMultiplayer", GameManager.IsNetworkedGame());
        AnalyticsBase.AnalyticsEvent("GameStarted", dict);
    }

    public static void OnSinglePlayerGameStarted(string gameName) {
        AnalyticsBase.SimpleEvent("SinglePlayerGameStarted", "Game", gameName);
    }

    public static void OnMultiPlayerGameStarted(string gameName) {
        AnalyticsBase.SimpleEvent("MultiPlayerGameStarted", "Game", gameName);
    }

    public static void OnJoinedQuickPlay(bool success) {
        AnalyticsBase.SimpleEvent("JoinedQuickPlay", "Success", success);
    }

    public static void OnJoinedCustomGame(bool success) {
        AnalyticsBase.SimpleEvent("JoinedCustomGame", "Success", success);
    }

    public static void OnCreatedGameGroup() {
        AnalyticsBase.SimpleEvent("CreatedGameGroup");
    }

    public static void OnCreatedQuickplayGroup() {
        AnalyticsBase.SimpleEvent("CreatedQuickplayGameGroup");
    }

    /// <summary>
    /// Each game gets its own event name, e.g. game "Race" gives "OnScoredGame_Race". The percent
    /// is placed in a bucket by checking inclusive upper bounds in order, so 0.25 gives "UpTo25%",
    /// 0.6 passes the 0.5 check and lands in "UpTo75%", and 1.3 gives "Over100%". Zero and negative
    /// values fall into "UpTo25%".
    /// </summary>
    public static void OnScoredGame(string game, int score, float percentOfOptimalScore, bool playerGainedXp) {
        string eventName = "OnScoredGame_" + game;

        string scoreString = string.Empty;
        if (percentOfOptimalScore <= 0.25) {
            scoreString = "UpTo25%";
        } else if (percentOfOptimalScore <= 0.5) {
            scoreString = "UpTo50%";
        } else if (percentOfOptimalScore <= 0.75) {
            scoreString = "UpTo75%";
        } else if (percentOfOptimalScore <= 1) {
            scoreString = "UpTo100%";
        } else {
            scoreString = "Over100%";
        }

        var dict = new Dictionary<string, object>();
        dict.Add("Score", score);
        dict.Add("PercentOfOptimalScore", percentOfOptimalScore);
        dict.Add("ScoreSegment", scoreString);
        dict.Add("PlayerGainedXP", playerGainedXp);
        dict.Add("IsMultiplayer", GameManager.IsNetworkedGame());
        AnalyticsBase.AnalyticsEvent(eventName, dict);
    }

    public static void OnPlayerLevelUp(int level) {
        var dict = new Dictionary<string, object>();
        dict.Add("Level", level);
        dict.Add("IsMultiplayer", GameManager.IsNetworkedGame());
        AnalyticsBase.AnalyticsEvent("LevelUp", dict);

        // Also logs Firebase's predefined level-up event, with the level as its standard level
        // parameter.
        FirebaseAnalytics.LogEvent(
            FirebaseAnalytics.EventLevelUp,
            FirebaseAnalytics.ParameterLevel,
            level);
    }
}
