/*
 * Drives the start-scene menu: SetSceneState swaps screens by firing paired hide and show
 * UnityEvents, and entering multiplayer first runs an InternetCheck job and compares the app
 * version with the one read through FirebaseConnection. All Unity matchmaker calls (create, list,
 * join and their quickplay variants) pass through BeginMatchmakerRequest, which allows one request
 * in flight; the request is released by its callback or by the 10-second timeout counted down in
 * Update. Static events, subscribed in Start and removed in OnDestroy, carry results in from other
 * code. A quickplay join also hooks client disconnects so that the same match can be retried a
 * limited number of times before rejoining the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking.Match;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Networking.Types;
using UnityEngine.Events;
using System;

public class Lobby : MonoBehaviour, IAndroidBackButtonHandler
{

    public RectTransform serverListContent;
    /// <summary>
    /// Holds every match button created by CreateListMatchButtons, so ClearListMatchesButtons can
    /// destroy them before a new listing.
    /// </summary>
    public List<GameObject> serverButtons;
    public GameObject serverListLoaderUI;
    public GameObject createGameLoaderUI;

    public GameObject noInternetPopupWindow;
    public GameObject quickplayPopup;
    public Button createMatchButton;
    public Button createMatchButtonInactive;

    public GameObject notUniqueObject;
    public GameObject quitGamePopup;
    public GameObject updateAppPopup;

    public GameObject groupClosedPopup; //show message about closed group when joining a closed individual group

    public GameObject muteCanvas;

    /// <summary>
    /// The state that SetSceneState hides on the next change; it also decides keep-alive pings,
    /// pause handling and what the back button does.
    /// </summary>
    public StartSceneStates currentSceneState;

    //ANIMATOR
    [Serializable]
    public class StartStateShow : UnityEvent { }
    [Serializable]
    public class StartStateHide : UnityEvent { }
    public StartStateShow startStateShow;
    public StartStateHide startStateHide;

    [Serializable]
    public class AvatarNameStateShow : UnityEvent { }
    [Serializable]
    public class AvatarNameStateHide : UnityEvent { }
    public AvatarNameStateShow avatarNameStateShow;
    public AvatarNameStateHide avatarNameStateHide;

    [Serializable]
    public class AvatarCustomizationStateShow : UnityEvent { }
    [Serializable]
    public class AvatarCustomizationStateHide : UnityEvent { }
    public AvatarCustomizationStateShow avatarCustomizationStateShow;
    public AvatarCustomizationStateHide avatarCustomizationStateHide;

    [Serializable]
    public class GameModeMenuStateShow : UnityEvent { }
    [Serializable]
    public class GameModeMenuStateHide : UnityEvent { }
    public GameModeMenuStateShow gameModeMenuStateShow;
    public GameModeMenuStateHide gameModeMenuStateHide;

    [Serializable]
    public class MultiplayerMenuStateShow : UnityEvent { }
    [Serializable]
    public class MultiplayerMenuStateHide : UnityEvent { }
    public MultiplayerMenuStateShow multiplayerMenuStateShow;
    public MultiplayerMenuStateHide multiplayerMenuStateHide;

    [Serializable]
    public class CheckingInternetPopupGroupShow : UnityEvent { }
    [Serializable]
    public class CheckingInternetPopupGroupHide : UnityEvent { }
    public CheckingInternetPopupGroupShow checkingInternetPopupGroupShow;
    public CheckingInternetPopupGroupHide checkingInternetPopupGroupHide;

    [Serializable]
    public class CheckingInternetTimerPopupShow : UnityEvent { }
    public CheckingInternetTimerPopupShow checkingInternetTimerPopupShow;

    [Serializable]
    public class CheckingInternetUnavailablePopupShow : UnityEvent { }
    public CheckingInternetUnavailablePopupShow checkingInternetUnavailablePopupShow;
    
    [Serializable]
    public class OutDatedAppPopupShow : UnityEvent { }
    [Serializable]
    public class OutDatedAppPopupHide : UnityEvent { }
    public OutDatedAppPopupShow outDatedAppPopupShow;
    public OutDatedAppPopupShow outDatedAppPopupHide;

    //EVENTS
    #region events
    [Serializable]
    public class GameGroupNameAvailabilityEvent : UnityEvent<bool> { }
    /// <summary>
    /// The static events are shared by all instances and outlive this object; Start attaches this
    /// instance's handlers and OnDestroy detaches them.
    /// </summary>
    public static GameGroupNameAvailabilityEvent gameGroupNameAvailabilityEvent = new GameGroupNameAvailabilityEvent();
    [Serializable]
    public class TryCreateGameGroupEvent : UnityEvent<string, bool> { }
    /// <summary>
    /// Carries the group name and whether it was claimed: true goes on to CreateMatch, false shows
    /// the name as taken.
    /// </summary>
    public static TryCreateGameGroupEvent tryCreateGameGroupEvent = new TryCreateGameGroupEvent();
    [Serializable]
    public class TryJoinQuickplayEvent : UnityEvent<NetworkID> { }
    /// <summary>
    /// Carries the network ID of a quickplay match to join, handled by
    /// OnTryJoinQuickplayMatchEvent.
    /// </summary>
    public static TryJoinQuickplayEvent tryJoinQuickplayEvent = new TryJoinQuickplayEvent();
    [Serializable]
    public class TryCreateQuickplayEvent : UnityEvent { }
    public static TryCreateQuickplayEvent tryCreateQuickplayEvent = new TryCreateQuickplayEvent();
    #endregion //events

    /// <summary>
    /// Static so the flag survives a scene reload; Start shows groupClosedPopup once and then
    /// resets it.
    /// </summary>
    public static bool showHostLeftMessageInOfflineScene = false;
    private GameManagerSinglePlayer managerSinglePlayer;
    private const float AWAIT_RESPONSE_TIMEOUT = 10.0f;
    /// <summary>
    /// -1 marks that no request is being timed; BeginMatchmakerRequest sets it to
    /// AWAIT_RESPONSE_TIMEOUT.
    /// </summary>
    private float _timeUntilResponseTimeout = -1;
    /// <summary>
    /// Single-flight guard: while true, every matchmaker call is refused until EndMatchmakerRequest
    /// runs.
    /// </summary>
    private bool _hasActiveRequest;
    public bool HasActiveRequest { get { return _hasActiveRequest; } }
    /// <summary>
    /// Read by CreateListMatchButtons so that a hidden '@' match can still appear on an exact-name
    /// search; cleared in EndMatchmakerRequest.
    /// </summary>
    private string _searchString;

    private const float FIREBASE_KEEP_ALIVE = 240f; //firebase connection stops after ~5min so we Ping it at this interval
    private float _firebaseKeepAlive;

    /// <summary>
    /// The latest probe job; ShowInternetCheckPopup reads its isCheckingConnection flag.
    /// </summary>
    private InternetCheck _internetCheck;

    /// <summary>
    /// Set by DelayMenuMusic and cleared by SetSceneState(Start), so a pending delayed loop start
    /// can be cancelled.
    /// </summary>
    public bool playDelayedMenuMusic = false;

    private void Start()
    {
        // The countdown only runs while in MultiplayerMenu, so the first ping comes 240 seconds of
        // menu time after this.
        _firebaseKeepAlive = FIREBASE_KEEP_ALIVE;
        gameGroupNameAvailabilityEvent.AddListener(OnGameGroupNameAvailabilityEvent);
        tryCreateGameGroupEvent.AddListener(OnTryCreateGameGroupEvent);
        tryJoinQuickplayEvent.AddListener(OnTryJoinQuickplayMatchEvent);
        tryCreateQuickplayEvent.AddListener(OnTryCreateQuickplayEvent);

        // Keeps the screen on while the menus are open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        AndroidBackButtonListener.NotifyMe(this);

        //remove single player if start up with returned player memory (stays on false for new games)
        managerSinglePlayer = GameManagerSinglePlayer.instance;
        if (GameManager.instance && GameManager.instance.returningFromGameSelection) //stops duplication of players on returning to menu
        {
            GameManager.instance.returningFromGameSelection = false;
            // Disabled so the single-player manager does not run in the menu;
            // StartSinglePlayerMode enables it again.
            managerSinglePlayer.enabled = false;
            PlayerSinglePlayer player = FindObjectOfType<PlayerSinglePlayer>();
            if (player)
            {
                Destroy(player.gameObject);
            }

            // Returning players skip the start screen and land on the game mode menu.
            ShowGameModeMenuState();
        }

        if (showHostLeftMessageInOfflineScene)
        {
            groupClosedPopup.SetActive(true);
            showHostLeftMessageInOfflineScene = false;
        }

        serverButtons = new List<GameObject>();
        serverListLoaderUI.SetActive(false);
        createGameLoaderUI.SetActive(false);

        // IsAppVersionUpToDate compares against FirebaseConnection.GetLatestGameVersion, so the
        // read is requested as the scene starts, ahead of any multiplayer check.
        FirebaseConnection.Instance.ReadLatestGameVersion();
    }

    private void Update()
    {
        if (_hasActiveRequest)
        {
            // The check runs before the decrement, so a 10-second request expires on the first
            // frame after the counter drops below zero; a late callback then just calls
            // EndMatchmakerRequest again.
            if (_timeUntilResponseTimeout < 0)
            {
                Debug.Log("Matchmaker request timed out!");
                EndMatchmakerRequest();
            }
            else
            {
                _timeUntilResponseTimeout -= Time.deltaTime;
            }
        }

        // Outside MultiplayerMenu the keep-alive countdown is paused, not reset.
        if (currentSceneState == StartSceneStates.MultiplayerMenu)
        {
            //server ping
            if (_firebaseKeepAlive > 0)
            {
                _firebaseKeepAlive -= Time.deltaTime;
            }
            else
            {
                FirebaseConnection.Instance.KeepFirebaseAlive();
                _firebaseKeepAlive = FIREBASE_KEEP_ALIVE;
                Debug.Log("keepAlive");
            }
        }
    }

    /// <summary>
    /// Players with a saved avatar are signed in and go to the game mode menu; new players are sent
    /// to avatar naming first.
    /// </summary>
    public void OnClickedPlayButton() 
    {
        if(PlayerMemory.PlayerHasCreatedAvatar())
        {
            ShowGameModeMenuState();
            FirebaseConnection.Instance.CreateAndSignInUser(PlayerMemory.PlayerName);
        }
        else
        {
            ShowAvatarNameState();
        }
    } //play button

    public void OnAvatarCreationComplete() 
    {
        // Saved before changing state so the avatar is kept even if the menu change fails.
        PlayerMemory.SavePlayerData();
        ShowGameModeMenuState();
    }


    public void OnTryCreateQuickplayEvent()
    {
        // Every quickplay match is created under the fixed name "quickplay".
        CreateQuickplayMatch("quickplay");
    }

    public void OnTryJoinQuickplayMatchEvent(NetworkID matchNetworkId)
    {
        // Starts the matchmaker up front because JoinQuickPlayMatch calls matchMaker.JoinMatch
        // directly.
        if (GameManager.instance.matchMaker == null)
        {
            Debug.Log("START matchmaker");
            GameManager.instance.StartMatchMaker();
        }

        JoinQuickPlayMatch(matchNetworkId);
    }

    /// <summary>
    /// Shows the checking popup and starts two coroutines side by side: the probe, and a timer
    /// popup that only appears if the probe is still running after 0.8 seconds.
    /// </summary>
    public void CheckInternetConnection()
    {
        Debug.Log("INTERNET CHECK");
        checkingInternetPopupGroupShow.Invoke();

        StartCoroutine(WwwCheck());
        StartCoroutine(ShowInternetCheckPopup());
    }

    public bool IsAppVersionUpToDate()
    {
        return AnimalFunParkVersion.GameVersion == FirebaseConnection.GetLatestGameVersion();
    }

    private IEnumerator ShowInternetCheckPopup()
    {
        yield return new WaitForSeconds(0.8f);
        // WwwCheck is started first and assigns _internetCheck before its first yield, so a probe
        // that finishes within 0.8 seconds never shows the timer popup.
        if (_internetCheck != null && _internetCheck.isCheckingConnection)
        {
            checkingInternetTimerPopupShow.Invoke();
        }
    }

    private IEnumerator WwwCheck()
    {
        _internetCheck = new InternetCheck();
        _internetCheck.Start();
        // Waits for the thread job to finish before reading internetAvailable.
        yield return StartCoroutine(_internetCheck.WaitFor());

        if (_internetCheck.internetAvailable)
        {
            // On a version mismatch the matchmaker is not started and the scene stays in its
            // current state, with only the outdated-app popup shown.
            if (IsAppVersionUpToDate())
            {
                Debug.Log("START matchmaker");
                GameManager.instance.StartMatchMaker();
                HideInternetCheckPopup();
                ShowMultiPlayerMenuState();
            }
            else
            {
                outDatedAppPopupShow.Invoke();
            }
            // Analytics is counted whenever the connection is up, whether or not the app is
            // current.
            AnimalAnalytics.OnClickedMultiplayer();
        }
        else
        {
            checkingInternetUnavailablePopupShow.Invoke();
        }
    }

    /// <summary>
    /// Called on resume: if the no-internet popup is open, the check is retried; if the multiplayer
    /// menu was open, the matchmaker that OnApplicationPause stopped is restarted.
    /// </summary>
    private void ReturningToAppRecheckInternetConnection()
    {
        if (noInternetPopupWindow.activeInHierarchy)
        {
            HideInternetCheckPopup();
            CheckInternetConnection();
        }
        else if (currentSceneState == StartSceneStates.MultiplayerMenu)
        {
            Debug.Log("START matchmaker (on return)");
            GameManager.instance.StartMatchMaker();
        }
    }


    private void OnApplicationFocus(bool hasFocus)
    {
        // Both this and the unpause branch of OnApplicationPause call the recheck.
        if(hasFocus) ReturningToAppRecheckInternetConnection();

    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // Pausing in the multiplayer menu leaves the quickplay queue, releases any pending
            // request and stops the matchmaker, which the resume path restarts.
            if (currentSceneState == StartSceneStates.MultiplayerMenu)
            {
                StopQuickPlay(); //if in matchmaker scene
                EndMatchmakerRequest();
                Debug.Log("STOP matchmaker");
                GameManager.instance.StopMatchMaker();
            }
        }
        else
        {
            ReturningToAppRecheckInternetConnection();
        }
    }

    public void StartSinglePlayerMode()
    {
        // Re-enables the manager that Start disables when returning from game selection.
        managerSinglePlayer.enabled = true;
        managerSinglePlayer.LoadGameSelection();
        AnimalAnalytics.OnClickedSinglePlayer();
    }

    public void StartQuickplay()
    {
        FirebaseConnection.Instance.TryClaimPlayersForQuickplay();
    }

    public void StopQuickPlay()
    {
        Debug.Log("remove from qp");
        FirebaseConnection.Instance.RemoveFromQuickplay();
        quickplayPopup.SetActive(false);
        // Detaches the disconnect hook added in JoinQuickPlayMatch, so later disconnects no longer
        // trigger rejoins.
        GameManager.instance.clientDisconnectEvent.RemoveListener(QuickPlayDisconnectOnJoin);
    }

    /// <summary>
    /// An available name shows the active create button; a taken one shows the inactive button and
    /// the not-unique message.
    /// </summary>
    void OnGameGroupNameAvailabilityEvent(bool isAvailable)
    {
        Debug.Log("OnGameGroupNameAvailabilityEvent: " + isAvailable + " showIsUnique:" + !isAvailable);

        createMatchButtonInactive.gameObject.SetActive(!isAvailable);
        createMatchButton.gameObject.SetActive(isAvailable);
        notUniqueObject.SetActive(!isAvailable);
    }


    void OnTryCreateGameGroupEvent(string gameGroupName, bool isSuccess)
    {
        Debug.Log("onTryCreateGameGroup");
        if (isSuccess)
        {
            CreateMatch(gameGroupName);
        }
        else
        {
            OnGameGroupNameAvailabilityEvent(false);
        }
    }

    public void CreateGameGroup(string matchName)
    {
        FirebaseConnection.Instance.TryCreateGameGroup(matchName);
    }

    /// <summary>
    /// An empty or null name disables creating without a lookup and without showing the taken
    /// message.
    /// </summary>
    public void CheckGameGroupAvailability(string matchName)
    {
        if (matchName != null && matchName.Length > 0)
        {
            FirebaseConnection.Instance.CheckGameGroupNameAvailability(matchName);
        }
        else
        {
            createMatchButtonInactive.gameObject.SetActive(true);
            createMatchButton.gameObject.SetActive(false);
            notUniqueObject.SetActive(false);
        }
    }

    public void CreateMatch(string matchName)
    {
        if (BeginMatchmakerRequest())
        {
            Debug.Log("trying to create match: " + matchName);
            createGameLoaderUI.SetActive(true);
            // Creates an advertised 6-player match with no password; DomainVersion is passed as
            // the request domain, so only clients using the same value see it.
            GameManager.instance.matchMaker.CreateMatch(matchName, 6, true, "", "", "", 0, AnimalFunParkVersion.DomainVersion, OnMatchCreate);
            GameManager.instance.matchName = matchName;
            PlayerMemory.Instance.multiplayerGroupName = matchName;
        }
    }

    public void CreateQuickplayMatch(string matchName)
    {
        if (BeginMatchmakerRequest())
        {
            Debug.Log("trying to create match: " + matchName);
            // A quickplay match holds 3 players, is not advertised and is protected by the
            // password "quickplay", so it stays out of the public list.
            GameManager.instance.matchMaker.CreateMatch(matchName, 3, false, "quickplay", "", "", 0, AnimalFunParkVersion.DomainVersion, OnQuickplayMatchCreate);
            GameManager.instance.matchName = matchName;
            PlayerMemory.Instance.multiplayerGroupName = matchName;
        }
    }

    public void ListMatches(string searchString)
    {
        _searchString = searchString;
        if (BeginMatchmakerRequest())
        {
            ClearListMatchesButtons();
            serverListLoaderUI.SetActive(true);

            if (GameManager.instance.matchMaker != null)
            {
                // Asks for page 0 with up to 5 results filtered by name, leaving out private
                // (password) matches, so quickplay matches do not appear.
                GameManager.instance.matchMaker.ListMatches(0, 5, searchString, true, 0, AnimalFunParkVersion.DomainVersion, OnMatchList);
            }
            else
            {
                // BeginMatchmakerRequest already tried to start the matchmaker; if it is still
                // null, the guard is released so the player can list again.
                GameManager.instance.StartMatchMaker();
                EndMatchmakerRequest();
            }
        } //no active request
    }

    public void JoinMatch(MatchInfoSnapshot match)
    {
        if (BeginMatchmakerRequest())
        {
            if (match != null)
            {
                Debug.Log("joining game: " + match.name);
                serverListLoaderUI.SetActive(true);
                GameManager.instance.matchMaker.JoinMatch(match.networkId, "", "", "", 0, AnimalFunParkVersion.DomainVersion, OnMatchJoined);
                PlayerMemory.Instance.multiplayerGroupName = match.name;
            }
            else
            {
                // A null snapshot releases the guard at once, since no callback will come.
                EndMatchmakerRequest();
                Debug.Log("Match was destroyed?");
            }
        }

    }

    public void JoinQuickPlayMatch(NetworkID matchNetworkId)
    {
        if (BeginMatchmakerRequest())
        {
            // The ID is saved for QuickPlayDisconnectOnJoin, which retries this same match on
            // disconnect.
            if (matchNetworkId != NetworkID.Invalid)
            {
                networkIdOnRejoin = matchNetworkId;
                Debug.Log("joining quickplay game: " + matchNetworkId);

                Debug.Log((GameManager.instance.matchMaker == null ? "MATCHMAKER NULL" : string.Empty) +
                          (PlayerMemory.Instance == null ? " PLAYERMEMORY_NULL" : string.Empty));


                // The listener stays attached until StopQuickPlay or OnDestroy, so each disconnect
                // runs the rejoin logic; it is removed first so that a rejoin does not add it twice.
                GameManager.instance.clientDisconnectEvent.RemoveListener(QuickPlayDisconnectOnJoin);
                GameManager.instance.clientDisconnectEvent.AddListener(QuickPlayDisconnectOnJoin);
                GameManager.instance.matchMaker.JoinMatch(matchNetworkId, "quickplay", "", "", 0, AnimalFunParkVersion.DomainVersion, OnQuickplayMatchJoined);
                // Quickplay players have no group name, unlike custom matches.
                PlayerMemory.Instance.multiplayerGroupName = string.Empty;
            }
            else
            {
                // The guard is still released here so the refused join does not block the
                // matchmaker until the timeout.
                matchNetworkId = NetworkID.Invalid;
                EndMatchmakerRequest();
                Debug.Log("Quickplay match was destroyed?");
            }
        }
    }

    void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        Debug.Log("OnMatchCreate success: " + success + " extra: " + extendedInfo);
        // Every callback hands the result to GameManager first and releases the guard last, on
        // success and failure alike.
        GameManager.instance.OnMatchCreate(success, extendedInfo, matchInfo);
        if (success)
        {
            Debug.Log("created match with networkId: " + matchInfo.networkId);
            AnimalAnalytics.OnCreatedGameGroup();
        }
        else
        {
            Debug.LogError("failed create match" + extendedInfo);
        }
        EndMatchmakerRequest();
    }

    void OnQuickplayMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        Debug.Log("OnQuickplayMatchCreate success: " + success + " extra: " + extendedInfo);
        GameManager.instance.OnMatchCreate(success, extendedInfo, matchInfo);
        if (success)
        {
            // The new match's network ID is passed to FirebaseConnection for the players claimed
            // in StartQuickplay.
            FirebaseConnection.Instance.InformClaimedPlayersOfQuickplayMatch(matchInfo.networkId);
            AnimalAnalytics.OnCreatedQuickplayGroup();
        }
        else
        {
            Debug.LogError("failed create match");
        }
        EndMatchmakerRequest();
    }


    void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matches)
    {
        Debug.Log("OnMatchList success: " + success + " extra: " + extendedInfo);
        GameManager.instance.OnMatchList(success, extendedInfo, matches);
        if (success)
        {
            CreateListMatchButtons(matches);
        }
        else
        {
            Debug.LogError("failed list matches");
        }
        EndMatchmakerRequest();
    }

    void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        Debug.Log("OnJoinMatch success: " + success + " extra: " + extendedInfo + " matchInfo: " + matchInfo.ToString());
        GameManager.instance.OnMatchJoined(success, extendedInfo, matchInfo);
        if (success)
        {
            AnimalAnalytics.OnJoinedCustomGame(success);
        }
        else
        {
            Debug.LogError("failed join match: " + extendedInfo);
        }
        EndMatchmakerRequest();
    }

    void OnQuickplayMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        Debug.Log("OnQuickplayMatchJoined success: " + success + " extra: " + extendedInfo + " matchInfo: " + matchInfo.ToString());
        GameManager.instance.OnMatchJoined(success, extendedInfo, matchInfo);
        if (success)
        {
            // A successful join takes the player out of the queue; a failed one puts them back in
            // it.
            FirebaseConnection.Instance.RemoveFromQuickplay();
            AnimalAnalytics.OnJoinedQuickPlay(success);
        }
        else
        {
            Debug.LogError("failed join quickplay match: " + extendedInfo);
            FirebaseConnection.Instance.ReApplyToQuickplayQueue();
        }
        EndMatchmakerRequest();
    }

    /// <summary>
    /// Retries left for the stored match; reset to 5 only when they run out.
    /// </summary>
    private int quickplayRejoinAttemtsLeft = 5;
    private NetworkID networkIdOnRejoin = NetworkID.Invalid;
    /// <summary>
    /// With a stored ID and retries left, a rejoin is scheduled after 0.2 seconds: with 5 retries,
    /// disconnects one to five each schedule one, and the sixth clears the ID, resets the count and
    /// requeues the player.
    /// </summary>
    private void QuickPlayDisconnectOnJoin()
    {
        Debug.Log("QuickPlayDisconnectOnJoinEvent");

        if (networkIdOnRejoin == NetworkID.Invalid)
        {
            Debug.Log("no valid networkId so rejoining queue");
            FirebaseConnection.Instance.ReApplyToQuickplayQueue();
        }
        else if (quickplayRejoinAttemtsLeft > 0)
        {
            Debug.Log("Attempting rejoin quickplay match: " + networkIdOnRejoin);
            // Invoked by method name, so the string must match RejoinQuickplay.
            Invoke("RejoinQuickplay", 0.2f);
            quickplayRejoinAttemtsLeft--;
        }
        else
        {
            Debug.Log("run out of quickplay rejoin attempts for match: " + networkIdOnRejoin);
            networkIdOnRejoin = NetworkID.Invalid;
            quickplayRejoinAttemtsLeft = 5;
            FirebaseConnection.Instance.ReApplyToQuickplayQueue();
        }
    }

    private void RejoinQuickplay()
    {
        // Goes through the request guard, so the rejoin is dropped if another matchmaker request
        // is pending.
        JoinQuickPlayMatch(networkIdOnRejoin);
    }



    void CreateListMatchButtons(List<MatchInfoSnapshot> matches)
    {
        Debug.Log("matches: " + matches.Count);
        for (int i = 0; i < matches.Count; i++)
        {
            MatchInfoSnapshot match = matches[i]; //need local instance so it does not use the index of the list
            if (match != null)
            {
                // Names starting with '@' are hidden unless the search equals the full name, for
                // example "@team" shows only when searching "@team".
                if (!match.name.StartsWith("@") || (_searchString != null && _searchString.Equals(match.name)))
                {
                    Button button = Instantiate<Button>(Resources.Load<Button>("MatchListButton"), serverListContent, false);
                    button.name = match.name;
                    button.GetComponentInChildren<Text>().text = button.name;
                    // Captures the local match, so each button joins its own match.
                    button.onClick.AddListener(() => { JoinMatch(match); });
                    serverButtons.Add(button.gameObject);
                }
            }
        }
    }

    void ClearListMatchesButtons()
    {
        for (int i = 0; i < serverButtons.Count; i++)
        {
            // Skips entries whose objects were already destroyed.
            if (serverButtons[i] != null)
            {
                serverButtons[i].GetComponent<Button>().onClick.RemoveAllListeners();
                Destroy(serverButtons[i].gameObject);
            }
        }
        serverButtons.Clear();
    }

    /// <summary>
    /// Starts the matchmaker if needed, then claims the single request slot and arms the 10-second
    /// timeout; returns false when a request is pending, and callers then do nothing.
    /// </summary>
    bool BeginMatchmakerRequest()
    {
        if (GameManager.instance.matchMaker == null)
        {
            Debug.Log("START matchmaker (on return)");
            GameManager.instance.StartMatchMaker();
        }

        bool success = false;
        if (_hasActiveRequest == false)
        {
            //success
            success = true;
            _hasActiveRequest = true;
            _timeUntilResponseTimeout = AWAIT_RESPONSE_TIMEOUT;
        }
        else
        {
            //somebody else is already using the matchmaker
            success = false;
        }
        return success;
    }

    /// <summary>
    /// Releases the slot, stops the timeout, hides both loaders and clears the search; the
    /// callbacks, the timeout and the refused-input paths all end here.
    /// </summary>
    void EndMatchmakerRequest()
    {
        _hasActiveRequest = false;
        _timeUntilResponseTimeout = -1;
        createGameLoaderUI.SetActive(false);
        serverListLoaderUI.SetActive(false);
        _searchString = null;
    }

    void PlayMenuMusicAfterSting()
    {
        // Does nothing if SetSceneState(Start) cleared the flag before this scheduled call fired.
        if (playDelayedMenuMusic) 
        {
            MenuMusicManager.PlayMainLoop();
            playDelayedMenuMusic = false;
        }
    }

    public void DelayMenuMusic()
    {
        MenuMusicManager.StopMusic();
        // Stops the current music and schedules the main loop after the sting delay.
        Invoke("PlayMenuMusicAfterSting", MenuMusicManager.stingMenuMusicDelay);
        playDelayedMenuMusic = true;
    }

    public void SetSceneState(StartSceneStates newState)
    {
        // Hides the outgoing state before showing the new one; passing the current state hides it
        // and shows it again.
        switch (currentSceneState)
        {
            case StartSceneStates.Start:
                startStateHide.Invoke();
                break;

            case StartSceneStates.AvatarName:
                avatarNameStateHide.Invoke();
                break;

            case StartSceneStates.AvatarCustomization:
                avatarCustomizationStateHide.Invoke();
                break;

            case StartSceneStates.GameModeMenu:
                gameModeMenuStateHide.Invoke();
                break;

            case StartSceneStates.MultiplayerMenu:
                multiplayerMenuStateHide.Invoke();
                break;

            default:
                break;

        }

        switch (newState)
        {
            case StartSceneStates.Start:
                MenuMusicManager.PlayStartLoop();
                // Starting the start loop cancels any pending delayed menu music.
                playDelayedMenuMusic = false;
                startStateShow.Invoke();
                break;

            case StartSceneStates.AvatarName:
                avatarNameStateShow.Invoke();
                break;

            case StartSceneStates.AvatarCustomization:
                avatarCustomizationStateShow.Invoke();
                break;

            case StartSceneStates.GameModeMenu:
                gameModeMenuStateShow.Invoke();
                break;

            case StartSceneStates.MultiplayerMenu:
                multiplayerMenuStateShow.Invoke();
                break;

            default:
                break;

        }

        currentSceneState = newState;
        // The mute control is only shown on the start screen.
        if (newState == StartSceneStates.Start)
        {
            muteCanvas.SetActive(true);
        }
        else
        {
            muteCanvas.SetActive(false);
        }
    }

    public void ShowStartState()
    {
        SetSceneState(StartSceneStates.Start);
    }

    public void ShowAvatarNameState()
    {
        SetSceneState(StartSceneStates.AvatarName);
    }

    public void ShowAvatarCustomizationState()
    {
        SetSceneState(StartSceneStates.AvatarCustomization);
    }

    public void ShowGameModeMenuState()
    {
        SetSceneState(StartSceneStates.GameModeMenu);
    }

    public void ShowMultiPlayerMenuState()
    {
        SetSceneState(StartSceneStates.MultiplayerMenu);
    }

    public void HideInternetCheckPopup()
    {
        checkingInternetPopupGroupHide.Invoke();
    }
    
    public void HideUpdateAppPopup()
    {
        outDatedAppPopupHide.Invoke();
    }

    public void HandleAndroidBackButton()
    {
        // Back on the start screen asks whether to quit; from any other state it returns to the
        // start screen.
        switch (currentSceneState)
        {
            case StartSceneStates.Start:
                quitGamePopup.SetActive(true);
                break;

            default:
                ShowStartState();
                break;
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    private void OnDestroy()
    {
        // The static events outlive this object, so handlers must be removed here or they would
        // fire on a destroyed Lobby.
        gameGroupNameAvailabilityEvent.RemoveListener(OnGameGroupNameAvailabilityEvent);
        tryCreateGameGroupEvent.RemoveListener(OnTryCreateGameGroupEvent);
        tryJoinQuickplayEvent.RemoveListener(OnTryJoinQuickplayMatchEvent);
        tryCreateQuickplayEvent.RemoveListener(OnTryCreateQuickplayEvent);

        Debug.Log("removeListener to QuickPlayDisconnectOnJoin");
        // Removes the quickplay disconnect hook, which stays on GameManager until StopQuickPlay or
        // this call.
        GameManager.instance.clientDisconnectEvent.RemoveListener(QuickPlayDisconnectOnJoin);

        AndroidBackButtonListener.RemoveMe(this);
    }
}
