using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Single-player counterpart of GameManager's server routines. Kept across scenes beside its
/// PlayerSinglePlayer; while enabled, each mini-game scene that loads gets a round: the 3-2-1
/// count, the start, the game's duration, then the results and the tickets.
/// </summary>
public class GameManagerSinglePlayer : MonoBehaviour
{
    public static GameManagerSinglePlayer instance;

    public PlayerSinglePlayer player;

    /// <summary>
    /// Seconds left of the running round; 0 or below when no round is running.
    /// </summary>
    public float miniGameTime;

    void Awake()
    {
        // The start scene holds one; the kept instance wins when that scene loads again.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnEnable()
    {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    /// <summary>
    /// The Lobby destroys the player on the way back to the start menu, so a new one is made when
    /// single player starts again.
    /// </summary>
    public void LoadGameSelection()
    {
        if (player == null)
        {
            player = new GameObject("PlayerSinglePlayer").AddComponent<PlayerSinglePlayer>();
            DontDestroyOnLoad(player.gameObject);
        }
        player.playerName = PlayerMemory.PlayerName;

        SceneManager.LoadScene(Scenes.GameSelection);
    }

    public void MiniGameEarlyExit()
    {
        StopAllCoroutines();
        miniGameTime = 0;
    }

    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        // A new scene ends whatever round was running in the last one.
        StopAllCoroutines();
        miniGameTime = 0;

        // A locked game is never started: it keeps the not-unlocked overlay the controller shows.
        if (scene.name.StartsWith(GameManager.MINI_GAME_PREFIX) && PlayerMemory.HasIAPPackage(MiniGameData.Instance.GetIAPPackageRequiredForMiniGame(scene.name)))
        {
            StartCoroutine(EnteredMiniGameRoutine());
        }
    }

    IEnumerator EnteredMiniGameRoutine()
    {
        player.gameScore = 0;

        float remainingCountdownTime = 3;
        int newTime;
        int lastTime = Mathf.CeilToInt(remainingCountdownTime);

        while (remainingCountdownTime > 0)
        {
            yield return null;
            remainingCountdownTime -= Time.deltaTime;

            newTime = Mathf.CeilToInt(remainingCountdownTime);
            if (newTime != lastTime)
            {
                lastTime = newTime;
                player.SinglePlayerUpdateIntruction((short)newTime);
            }
        }

        yield return new WaitForSeconds(1f);

        int seed = (int)(Random.Range(0f, 1f) * 10000000);
        player.SinglePlayerStartTheMiniGame(seed, 1);
        yield return StartCoroutine(MiniGameCountdown(MiniGameController.Current.GetGameDuration()));

        player.SingleplayerEndTheMiniGame();

        string sceneName = SceneManager.GetActiveScene().name;
        int score = player.gameScore;
        short tickets = (short)MiniGameData.Instance.GetTicketsRewardFromMiniGameAndScore(sceneName, score);
        bool isHighScore = PlayerMemory.HighScores.AddNewHighScoreIfBetterThanOldOne(sceneName, score);

        // The only player ranks first; the row's reward shows the tickets won.
        player.SingleplayerCreateMiniGameEndScore(player.playerName, 1, score, (byte)tickets, 1);
        player.SinglePlayerShowMiniGameScoreWindow(1, tickets, score, isHighScore);

        yield return new WaitForSeconds(1f);

        player.SinglePlayerShowTicketMachine(tickets);
    }

    IEnumerator MiniGameCountdown(float gameDuration)
    {
        miniGameTime = gameDuration;
        while (miniGameTime > 0)
        {
            yield return null;
            miniGameTime -= Time.deltaTime;
        }
    }
}
