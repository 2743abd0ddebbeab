/*
 * Holds per-session state for the running mini-game and exposes the most recently awakened
 * instance through the static Current. Awake registers it; Start subscribes to TimeBar's timeout
 * and then either starts at once (no game manager), shows a locked overlay with a wait timer
 * (package not owned), or loads the instructions. When the timeout fires the game is marked
 * finished and experience derived from the score is awarded over the network or into local memory.
 * Subclasses override the virtual lifecycle methods, so overrides need to call the base versions
 * to keep registration and unsubscription.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MiniGameController : MonoBehaviour {
    public AudioSource musicLoopSource;

    protected int randomSeedFromServer;
    protected bool gameHasStarted;
    private bool miniGameHasFinished;
    protected int gameDuration = 90;
    protected int nrofPlayersInSession = 1;
    /// <summary>
    /// Static reference: the last Awake wins, and OnDestroy clears it whichever instance it points
    /// to.
    /// </summary>
    private static MiniGameController minigameController = null;

    // ----------------------------
    public static MiniGameController Current {
        get {
            return minigameController;
        }
    }

    // ----------------------------
    public int GetSessionRandomSeed() {
        return randomSeedFromServer;
    }
    // ----------------------------
    public void SetGameSessionRandomSeed(int newSeed) {
        // Seeds UnityEngine.Random globally, so clients given the same seed draw the same
        // sequence.
        Random.InitState(newSeed);
        randomSeedFromServer = newSeed;
    }

    public int NumberOfPlayersInSession {
        get
        {
            return nrofPlayersInSession;
        }

        set
        {
            nrofPlayersInSession = value;
        }
    }

    // ----------------------------
    protected virtual void Awake() {
        minigameController = this;
    }

    protected virtual void Start() {
        Debug.Log("START Game duration: " + Current.GetGameDuration());
        miniGameHasFinished = false;
        // Balanced by the unsubscription in OnDestroy; without it the static event would keep
        // calling a destroyed controller.
        TimeBar.timeoutEvent += HandleTimeOutEvent;
        MenuMusicManager.StopMusic();
        musicLoopSource.Play();
		if (GameManager.instance == null && GameManagerSinglePlayer.instance == null) {
			// No game manager present: start the game directly
			StartGame ();
		} else if (!PlayerMemory.HasIAPPackage (MiniGameData.Instance.GetIAPPackageRequiredForMiniGame (SceneManager.GetActiveScene ().name))) {
            StopMusic();
            MenuMusicManager.PlayWaitDuringGameLoop();
            MiniGameUI.instance.SetNotUnlockedGameOverlayVisible(true);
            // The wait timer is built from the game duration cast to int, so the locked player
            // waits out the round.
            MiniGameUI.instance.notUnlockedWaitTimer.UpdateCountdown(new Countdown((int)Current.GetGameDuration(), 60));
        } else {
            HowToInstructionsLoader.LoadInstructions();
        }
    }

    // ----------------------------
    public void HandleTimeOutEvent() {
        Debug.Log("TIME OUT!");
        miniGameHasFinished = true;
        GiveExperiencePointsToPlayerIfTheyEarnedIt();
    }

    // ----------------------------
    public float GetGameDuration() {
        return gameDuration;
    }

    // ----------------------------
    public bool GameHasFinished() {
        return miniGameHasFinished;
    }

    // ----------------------------
    public bool GameIsRunning() {
        // Both are required: a running countdown before StartGame, or a started game after the
        // countdown ends, is not running.
        if (TimeBar.IsCountingDown() && gameHasStarted) {
            return true;
        }
        return false;
    }

    public void StopMusic() {
        musicLoopSource.Stop();
    }

    public virtual void StartGame() {
        gameHasStarted = true;
    }

    public virtual void EndGame(bool earlyExit = false) {
        musicLoopSource.Stop();
        // An early exit stops the loop without starting the after-game music.
        if(!earlyExit) {
            MenuMusicManager.PlayAfterGameLoop();
        }
        
    }

    private void GiveExperiencePointsToPlayerIfTheyEarnedIt() {
        int score = ScoreCounter.GetCount();
        string miniGameName = SceneManager.GetActiveScene().name;
        int expWon = MiniGameData.Instance.GetExperienceEarnedFromMiniGame(miniGameName, score, true);
        // A zero or negative award does nothing; with neither a networked game nor a single-player
        // manager nothing is granted either.
        if(expWon > 0) {
            if (GameManager.IsNetworkedGame()) {
                LocalPlayer.PlayerInstance.CallCmdUpdatePlayerExperience(expWon);
            } else if(GameManagerSinglePlayer.instance != null) {
                PlayerMemory.Exp += expWon;
            }
        }
        
    }

    protected virtual void OnDestroy() {
        minigameController = null;
        TimeBar.timeoutEvent -= HandleTimeOutEvent;
    }
}
