/*
 * Runs the local player's side of a single-player session. Scene loads are hooked so that
 * mini-game scenes attach to the mini-game UI and its timer, while the game selection scene spawns
 * the avatar. Other methods pass instructions on to the timer or the UI, start and end the current
 * MiniGameController, and fill the end-of-game score screens while saving tickets. _miniGameUI is
 * found by name and cached. Start and end-score setup attach again if it is null, but the score
 * window and ticket methods need it to be attached already.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayerSinglePlayer : MonoBehaviour
{
    public int gameScore;
    public string playerName;
    public Avatar playerAvatar;

    private MiniGameUI _miniGameUI;
    private short _instruction;
    private CircleTimer _circleTimer;

    // Use this for initialization
    void Start()
    {
        LocalPlayer.Init(null, true);
    }

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable means a disabled player gets no
        // scene-load calls.
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        // Scenes whose names start with "MiniGame_" get the UI attached and the loading indicator
        // hidden.
        if (scene.name.StartsWith("MiniGame_"))
        {
            AttachToMiniGameUI();
            _miniGameUI.SetLoadingThingVisible(false);
            AttachToCountdownTimer();
        }
        else if (scene.name.Equals(Scenes.GameSelection))
        {
            // A new avatar is loaded from Resources each time the game selection scene loads.
            GameObject avatarGo = Instantiate(Resources.Load("Avatar")) as GameObject;
            avatarGo.SetActive(true);
            playerAvatar = avatarGo.GetComponent<Avatar>();
            playerAvatar.Init(null);
            playerAvatar.avatarMapper.EquipAvatar(PlayerMemory.Appearance);
            playerAvatar.ShowLocalPlayerIndicator(true);
        }
    }

    public void SinglePlayerUpdateIntruction(short instruction)
    {
        Debug.Log("UPDATE INSTRUCTION " + instruction);
        _instruction = instruction;
        // In game selection, instruction 0 shows the select-game text with the false timer sprite,
        // and 1 shows the game-start text with the true sprite. Other values change neither.
        if (SceneManager.GetActiveScene().name == Scenes.GameSelection)
        {
            if (_circleTimer != null)
            {
                LocalizationKeys key = LocalizationKeys.INVALID;
                switch (instruction)
                {
                    case 0:
                        key = LocalizationKeys.TimerSelectGame;
                        _circleTimer.SetCircleSprite(false);
                        break;
                    case 1:
                        key = LocalizationKeys.TimerGameStart;
                        _circleTimer.SetCircleSprite(true);
                        break;
                }
                if (key != LocalizationKeys.INVALID && _circleTimer.infoText != null)
                {
                    _circleTimer.infoText.text = Localization.Instance.Localize(key);
                }
            }
        }
        else if (_miniGameUI != null)
        {
            // Outside game selection, the instruction goes to the mini-game UI, but only if it is
            // attached.
            _miniGameUI.UpdateInstruction(_instruction);
        }
    }

    public void SinglePlayerStartTheMiniGame(int gameSessionSeed, int nrofPlayers)
    {
        if (_miniGameUI == null)
        {
            AttachToMiniGameUI();
            if (_miniGameUI == null)
                throw new NullReferenceException("Failed to attach to miniGameUI");
        }
        _miniGameUI.SetClientReadyOverlayVisible(false);
        _miniGameUI.SetSinglePlayerBackButtonVisible(true);
        _miniGameUI.ShowSinglePlayerCurrentHighScore();

        // The seed and player count are set before StartGame, so the game reads them when it
        // starts; board slot counts depend on this player count.
        if (MiniGameController.Current != null)
        {
            MiniGameController.Current.SetGameSessionRandomSeed(gameSessionSeed);
            MiniGameController.Current.NumberOfPlayersInSession = nrofPlayers;
            MiniGameController.Current.StartGame();
        }
        else
            throw new NullReferenceException("No MiniGameController.Current");
    }

    public void SingleplayerEndTheMiniGame()
    {
        if (MiniGameController.Current != null)
        {
            MiniGameController.Current.EndGame(false);
        }
        else
            throw new NullReferenceException("No MiniGameController.Current");
    }

    public void AttachToMiniGameUI()
    {
        // Finds the UI by the object name "MiniGameGUI".
        _miniGameUI = GameObject.Find("MiniGameGUI").GetComponent<MiniGameUI>();

        if (_miniGameUI != null)
        {
            _miniGameUI.ShowAwaitClientScenesReady();
        }
    }

    public void AttachToCountdownTimer()
    {
        if ((_miniGameUI != null) && (_miniGameUI.endScoreTimer != null))
        {
            _circleTimer = _miniGameUI.endScoreTimer;
        }
        else
        {
            Debug.LogWarning("No timer forund in game!");
        }
    }

    public void SetGameScore(int value)
    {
        // The score changes only while the single-player game's time is above zero.
        if (GameManagerSinglePlayer.instance.miniGameTime > 0)
        {
            gameScore = value;
        }
    }

    public ScoreEntry GetAsScoreEntry()
    {
        // Only the score and name are filled; the other numbers are 0 and the network id is
        // Invalid.
        return new ScoreEntry(0, this.gameScore, 0, 0, this.playerName, NetworkInstanceId.Invalid);
    }

    public void SingleplayerCreateMiniGameEndScore(string pName, byte pRank, int pScore, byte pReward, byte nrPlayers)
    {
        if (_miniGameUI == null)
            AttachToMiniGameUI();

        // Entries from index 1 onward are hidden and entry 0 stays visible. pRank counts from 1,
        // so rank 1 fills entry 0.
        for (int i = 1; i < _miniGameUI.endGameScoreEntrys.Count; i++)
        {
            _miniGameUI.endGameScoreEntrys[i].gameObject.SetActive(false);
        }
        var entry = _miniGameUI.endGameScoreEntrys[pRank - 1];
        entry.playerNameText.text = pName;
        entry.scoreText.text = pScore.ToString();
        entry.rewardText.text = "+" + pReward;
    }

    public void SinglePlayerShowMiniGameScoreWindow(int pRank, short ticketsRecieved, int score, bool isHighScore = false)
    {
        // Tickets are added and saved before any of the end-game UI is shown.
        PlayerMemory.Tickets += ticketsRecieved;
        PlayerMemory.SavePlayerData();

        _miniGameUI.SetEndGameOverlayVisible(true);
        _miniGameUI.SetTopBarVisible(false);
        _miniGameUI.ShowEndGameMedalParticles();
        _miniGameUI.SetSinglePlayerButtonsVisible(true);
        _miniGameUI.SetMultiplayerScoreboardVisible(false);

        // A high score shows the high-score text and hides the normal score; otherwise it is the
        // other way round.
        if (isHighScore)
        {
            _miniGameUI.singlePlayerHighScoreText.text = score.ToString();
            _miniGameUI.SetSinglePlayerHighScoreVisible(true);
            _miniGameUI.SetSinglePlayerScoreVisible(false);
        }
        else
        {
            _miniGameUI.singlePlayerScoreText.text = score.ToString();
            _miniGameUI.SetSinglePlayerScoreVisible(true);
            _miniGameUI.SetSinglePlayerHighScoreVisible(false);
        }
    }

    public void SinglePlayerShowTicketMachine(short ticketsRecieved)
    {
        _miniGameUI.ShowAwardTicketsCeremony(ticketsRecieved);
    }
}
