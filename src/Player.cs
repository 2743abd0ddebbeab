/*
 * Keeps one networked player's state in sync across a UNet session: scores, level, experience,
 * equipped avatar items, taunts, countdown, owned packages and who picks the next mini-game.
 * Clients request changes through the [Command] methods, most of which hand the request and this
 * player's netId to GameManager. State changes are written through the Network properties, whose
 * dirty bits mark them for replication, and each SyncVar hook stores the new value and pushes it
 * on to the linked Avatar, AvatarFace, timer or UI when those are attached. RPC methods drive the
 * game-selection and mini-game screens, mostly only on the local player's copy. The object
 * survives scene loads and re-attaches to the scene's timer and mini-game UI whenever GameManager
 * reports a client scene change.
 */
using System;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// isLocalPlayer separates the copy this client controls from the copies of other players on the
/// same peer; most UI and local-storage work below runs only when it is true.
/// </summary>
[Serializable]
public class Player : NetworkBehaviour {
    /// <summary>
    /// Net id of the player's avatar object; OnStartClient resolves it with
    /// ClientScene.FindLocalObject to initialize an avatar that spawned before this player. It
    /// replicates with dirty bit 0x1 and has no hook.
    /// </summary>
    [SyncVar]
    public NetworkInstanceId avatarNetId = NetworkInstanceId.Invalid;

    /// <summary>
    /// Net id of the avatar face; while it is Invalid, GetAsScoreEntry returns null instead of an
    /// entry.
    /// </summary>
    [SyncVar]
    public NetworkInstanceId avatarFaceNetId = NetworkInstanceId.Invalid;

    /// <summary>
    /// Running score; its hook copies each new value to the avatar's own totalScore, and
    /// RpcAddToTotalScore adds to it on the receiving side.
    /// </summary>
    [SyncVar(hook = "OnTotalScoreChanged")]
    public int totalScore = 0;

    /// <summary>
    /// Score in the current mini-game; the hook mirrors it onto the avatar face, and
    /// CmdSetGameScore accepts a value only while the countdown still has time left.
    /// </summary>
    [SyncVar(hook = "OnGameScoreChanged")]
    public int gameScore = 0;

    [SyncVar(hook = "OnPlayerNameChanged")]
    public string playerName;

    /// <summary>
    /// Starts at -1: OnPlayerLevelChanged treats any old value of 0 or less as unknown, so the
    /// first real update only sets the level tag instead of playing a level-up effect or saving.
    /// </summary>
    [SyncVar(hook = "OnPlayerLevelChanged")]
    public int playerLevel = -1;

    /// <summary>
    /// Experience points; the hook copies the new value into PlayerMemory.Exp on the local player
    /// only.
    /// </summary>
    [SyncVar(hook = "OnPlayerExperienceChanged")]
    public int playerXP;

    /// <summary>
    /// -1 means no pending taunt; OnInitiatedTaunt plays any other id and then writes -1 back.
    /// </summary>
    [SyncVar(hook = "OnInitiatedTaunt")]
    public long tauntStoreEntryId; //this would be a store entry id

    /// <summary>
    /// Has no hook, so changes replicate through bit 0x100 without any local reaction in this
    /// class.
    /// </summary>
    [SyncVar]
    public bool isReadyToPlay;

    /// <summary>
    /// Each avatar slot field from here down to upperBody holds a store entry id; its hook unequips
    /// that slot when the value is 0 and equips the id otherwise.
    /// </summary>
    [SyncVar(hook = "OnFaceItemLowerChanged")]
    public long faceItemLower;

    [SyncVar(hook = "OnFaceItemUpperChanged")]
    public long faceItemUpper;

    [SyncVar(hook = "OnFacePaintChanged")]
    public long facePaint;

    [SyncVar(hook = "OnHairChanged")]
    public long hair;

    [SyncVar(hook = "OnHandItemChanged")]
    public long handItem;

    [SyncVar(hook = "OnHatChanged")]
    public long hat;

    [SyncVar(hook = "OnLegsChanged")]
    public long legs;

    [SyncVar(hook = "OnNeckItemChanged")]
    public long neckItem;

    [SyncVar(hook = "OnShoesChanged")]
    public long shoes;

    [SyncVar(hook = "OnSkinChanged")]
    public long skin;

    [SyncVar(hook = "OnUpperBodyChanged")]
    public long upperBody;

    /// <summary>
    /// Countdown shown on the timer display; the hook pushes every new value to _circleTimer on the
    /// local player.
    /// </summary>
    [SyncVar(hook = "OnCountdownChanged")]
    public Countdown countdown;

    /// <summary>
    /// Bit flags of owned packages; SetIAPPackageOwned, UnsetIAPPackageOwned and HasIAPPackage
    /// combine them with bitwise operators.
    /// </summary>
    [SyncVar(hook = "OnOwnedIAPPackagesChanged")]
    public IAPPackage ownedIAPPackages;

    /// <summary>
    /// Last value received by RpcUpdateIntruction on the local player; outside game selection it is
    /// forwarded to the mini-game UI.
    /// </summary>
    private short _instruction;

    public bool signedIn;

    private Avatar _avatar;
    /// <summary>
    /// Hooks that touch the avatar skip it while this is null, so changes arriving before it is set
    /// are not applied to it by those hooks; OnDestroy destroys its game object together with the
    /// player.
    /// </summary>
    public Avatar Avatar {
        get {
            return _avatar;
        }
        set {
            _avatar = value;
        }
    }

    private AvatarFace _avatarFace;
    /// <summary>
    /// Receives gameScore from OnGameScoreChanged, is moved into a score row by
    /// RpcCreateMiniGameEndScore and is destroyed in OnDestroy.
    /// </summary>
    public AvatarFace AvatarFace {
        get {
            return _avatarFace;
        }
        set {
            _avatarFace = value;
        }
    }

    /// <summary>
    /// Who may pick the next mini-game; IsGameSelector compares its selectorId with this player's
    /// netId, and an Invalid selectorId locks the selection UI for the local player.
    /// </summary>
    [SyncVar(hook = "OnGameSelectorChanged")]
    public GameSelector gameSelector;

    /// <summary>
    /// Set by AttachToMiniGameUI only in scenes whose network name starts with MiniGame_;
    /// RpcCreateMiniGameEndScore and RpcClientsStartTheMiniGame re-attach when it is null.
    /// </summary>
    private MiniGameUI _miniGameUI;

    /// <summary>
    /// Display that receives countdown updates: the scene's CircleTimer in game selection, or the
    /// mini-game UI's endScoreTimer in mini-game scenes; both are assigned only on the local
    /// player.
    /// </summary>
    private CircleTimer _circleTimer;
    private CountdownTimer _countdownTimer;

    // local vars for transition
    private GradientColor _countdownGradientColor;
    public Color countdownNormalColor1;
    public Color countdownNormalColor2;
    public Color countdownHurryColor1;
    public Color countdownHurryColor2;

    #region Unity Event Functions
    /// <summary>
    /// Keeps the player object across scene loads, which is why OnDestroy has to unsubscribe from
    /// GameManager's scene event and why the timer and UI references are re-attached on each client
    /// scene change.
    /// </summary>
    private void Awake() {
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Attaches the countdown display, subscribes to GameManager's client scene event, initializes
    /// an avatar that already exists locally and, in game selection, replays the selector hook with
    /// the current value so the UI matches state that was synced before this point.
    /// </summary>
    public override void OnStartClient() {
        base.OnStartClient();

        Debug.Log("OnStartClient");
        AttachToCountdownTimer();

        GameManager.instance.clientSceneChangedEvent.AddListener(OnClientSceneChanged);

        // An avatar that spawned before this player could not find it: initialize it now.
        GameObject avatarObject = ClientScene.FindLocalObject(avatarNetId);
        // FindLocalObject gives null while no object with that id exists locally, in which case
        // nothing is initialized here.
        if (avatarObject != null) {
            avatarObject.GetComponent<Avatar>().Init(this);
        }

        // UNet does not run SyncVar hooks for the initial state a client receives at spawn, so the
        // selector UI and bubble are refreshed here by hand.
        if (SceneManager.GetActiveScene().name == Scenes.GameSelection) {
            OnGameSelectorChanged(gameSelector);
        }
    }

    /// <summary>
    /// Runs only on the owning client: sends the login command with the name, appearance, packages,
    /// experience and level stored in PlayerMemory, then hands itself to LocalPlayer.
    /// </summary>
    public override void OnStartLocalPlayer() {
        base.OnStartLocalPlayer();

        Debug.Log("OnStartLocalPlayer");

        CallCmdPlayerLogin(netId, PlayerMemory.PlayerName, PlayerMemory.Appearance, PlayerMemory.OwnedPackages, PlayerMemory.Exp, PlayerMemory.Level);
        Debug.Log(PlayerInfo() + " playerControllers: " + GameManager.instance.client.connection.playerControllers.Count);

        LocalPlayer.Init(this, false);

        // Set after the login is sent; no code in this class reads the flag.
        GameManager.instance.returningFromGameSelection = true;
    }

    /// <summary>
    /// Registers with ClientHelper on every peer; OnDestroy removes it again, so the two calls have
    /// to stay paired.
    /// </summary>
    private void Start() {
        ClientHelper.Instance.AddPlayer(this);
        Debug.Log("Start");
    }

    #endregion

    #region Event Listener Functions

    /// <summary>
    /// Listener for GameManager.clientSceneChangedEvent. Only the event for this client's own
    /// connection re-attaches; the mini-game UI is attached first because AttachToCountdownTimer
    /// reads its endScoreTimer in mini-game scenes.
    /// </summary>
    public void OnClientSceneChanged(NetworkConnection conn) {
        Debug.Log("NetworkManager.networkSceneName: " + NetworkManager.networkSceneName);
        if (conn.connectionId == GameManager.instance.client.connection.connectionId) {
            AttachToMiniGameUI();
            AttachToCountdownTimer();
        }

        // Runs for any connection, refreshing the selector UI and bubble whenever game selection
        // is the active client scene.
        if (SceneManager.GetActiveScene().name == Scenes.GameSelection) {
            OnGameSelectorChanged(gameSelector);
        }
    }

    /// <summary>
    /// Chooses the display by the server's scene name, not the active client scene; in any other
    /// scene, and on non-local players, _circleTimer keeps its previous value.
    /// </summary>
    public void AttachToCountdownTimer() {
        if (NetworkManager.networkSceneName == Scenes.GameSelection) {
            if (isLocalPlayer) {
                _circleTimer = GameObject.Find("CircleTimer").GetComponent<CircleTimer>();
                if (_circleTimer != null) {
                    // Pushes the current countdown at once, since the hook only fires on later
                    // changes.
                    _circleTimer.UpdateCountdown(countdown);
                }
            }
        } else if (NetworkManager.networkSceneName.StartsWith("MiniGame_")) {
            if (isLocalPlayer) {
                if (_miniGameUI != null && _miniGameUI.endScoreTimer != null) {
                    _circleTimer = _miniGameUI.endScoreTimer;
                } else {
                    Debug.LogWarning("No timer found in game!");
                }
            }
        }
    }

    /// <summary>
    /// Looks up the MiniGameGUI object only in mini-game scenes; on the local player the UI then
    /// switches to its wait-for-client-scenes state.
    /// </summary>
    public void AttachToMiniGameUI() {
        if (NetworkManager.networkSceneName.StartsWith("MiniGame_")) {
            _miniGameUI = GameObject.Find("MiniGameGUI").GetComponent<MiniGameUI>();
            if (isLocalPlayer && _miniGameUI != null) {
                _miniGameUI.ShowAwaitClientScenesReady();
            }
        }
    }

    /// <summary>
    /// Maps a slot type to its SyncVar. Writing through the Network property marks the slot's dirty
    /// bit and, on a host, runs its hook so the local avatar updates at once. NONE and any type not
    /// listed change nothing.
    /// </summary>
    public void SetAvatarItemSyncVar(long storeEntryId, AvatarItem.AvatarItemType type) {
        switch (type) {
            case (AvatarItem.AvatarItemType.NONE):
            break;
            case (AvatarItem.AvatarItemType.FaceItemLower):
            NetworkfaceItemLower = storeEntryId;
            break;
            case (AvatarItem.AvatarItemType.FaceItemUpper):
            NetworkfaceItemUpper = storeEntryId;
            break;
            case (AvatarItem.AvatarItemType.FacePaint):
            NetworkfacePaint = storeEntryId;
            break;
            case (AvatarItem.AvatarItemType.Hair):
            Networkhair = storeEntryId;
            break;
            case (AvatarItem.AvatarItemType.HandItem):
            NetworkhandItem = storeEntryId;
            break;
            case (AvatarItem.AvatarItemType.Hat):
            Networkhat = storeEntryId;
            break;
            case (AvatarItem.AvatarItemType.Legs):
            Networklegs = storeEntryId;
            break;
            case (AvatarItem.AvatarItemType.NeckItem):
            NetworkneckItem = storeEntryId;
            break;
            case (AvatarItem.AvatarItemType.Shoes):
            Networkshoes = storeEntryId;
            break;
            case (AvatarItem.AvatarItemType.Skin):
            Networkskin = storeEntryId;
            break;
            case (AvatarItem.AvatarItemType.UpperBody):
            NetworkupperBody = storeEntryId;
            break;
        }
    }

    /// <summary>
    /// True only for the player whose netId equals the replicated selectorId; an Invalid selectorId
    /// matches no spawned player.
    /// </summary>
    public bool IsGameSelector() {
        return gameSelector.selectorId == netId;
    }

    /// <summary>
    /// Re-equips every slot from the current SyncVar values in one pass. Only hair and hat pass the
    /// current hat and hair ids as the two extra arguments, as OnHairChanged and OnHatChanged do;
    /// the other slots pass 0, 0. Slots holding 0 go to EquipAvatarItem with id 0 rather than being
    /// unequipped as the hooks do.
    /// </summary>
    public void UpdateAppearance(AvatarMapper mapper) {
        mapper.EquipAvatarItem(faceItemLower, 0, 0);
        mapper.EquipAvatarItem(faceItemUpper, 0, 0);
        mapper.EquipAvatarItem(facePaint, 0, 0);
        mapper.EquipAvatarItem(hair, hat, hair);
        mapper.EquipAvatarItem(handItem, 0, 0);
        mapper.EquipAvatarItem(hat, hat, hair);
        mapper.EquipAvatarItem(legs, 0, 0);
        mapper.EquipAvatarItem(neckItem, 0, 0);
        mapper.EquipAvatarItem(shoes, 0, 0);
        mapper.EquipAvatarItem(skin, 0, 0);
        mapper.EquipAvatarItem(upperBody, 0, 0);
    }
    #endregion //end-of-event-listener


    #region Command Functions
    /// <summary>
    /// Runs on the server for the login sent from OnStartLocalPlayer; the values come from the
    /// client's PlayerMemory and are handed as they are to GameManager.PlayerSignIn.
    /// </summary>
    [Command]
    public void CmdPlayerLogin(NetworkInstanceId playerId, string loginName, Appearance appearance, IAPPackage ownedPackages, int playerXp, int playerLevel) {
        Debug.Log("Login sent");
        GameManager.instance.PlayerSignIn(playerId, loginName, appearance, ownedPackages, playerXp, playerLevel);
    }

    /// <summary>
    /// Equip and unequip requests carry only the slot data; the server adds this object's netId so
    /// GameManager can tell which player to change.
    /// </summary>
    [Command]
    public void CmdEquipAvatarItem(long storeEntryId, AvatarItem.AvatarItemType type) {
        GameManager.instance.PlayerEquipAvatarItem(netId, storeEntryId, type);
    }

    [Command]
    public void CmdUnequipAvatarItem(AvatarItem.AvatarItemType type) {
        GameManager.instance.PlayerUnequipAvatarItem(netId, type);
    }

    /// <summary>
    /// Scores reported once the countdown has reached 0 are ignored. Example: with currentTime 3 a
    /// report of 120 is stored and replicated; with currentTime 0 the old score stays.
    /// </summary>
    [Command]
    public void CmdSetGameScore(int value) {
        if (countdown.currentTime > 0) {
            NetworkgameScore = value;
        }
    }

    /// <summary>
    /// Only the current selector may request a mini-game; any other player's request is logged and
    /// dropped.
    /// </summary>
    [Command]
    public void CmdLoadScene(string sceneName, short selectedGameButtonIndex) {
        if (IsGameSelector()) {
            GameManager.instance.RequestMiniGame(sceneName, selectedGameButtonIndex);
        } else {
            Debug.Log("NOT GAME SELECTOR " + PlayerInfo());
        }
    }

    /// <summary>
    /// Hands the taunt and this player's netId to GameManager; playing a taunt on the avatar
    /// happens in OnInitiatedTaunt when tauntStoreEntryId changes.
    /// </summary>
    [Command]
    public void CmdPlayTaunt(long tauntStoreEntryId) {
        GameManager.instance.SendPlayerInitiatedTaunt(tauntStoreEntryId, netId);
    }

    /// <summary>
    /// The ready mark is sent before the all-ready check so that check already sees this player as
    /// ready.
    /// </summary>
    [Command]
    public void CmdSetPlayerReady() {
        GameManager.instance.SendPlayerIsReady(netId, true);
        GameManager.instance.StartNextGameIfAllPlayersAreReady();
    }

    /// <summary>
    /// Experience, level and package updates likewise go to GameManager tagged with this player's
    /// netId.
    /// </summary>
    [Command]
    public void CmdUpdatePlayerExperience(int expAmount) {
        GameManager.instance.SendPlayerUpdateExperience(netId, expAmount);
    }

    [Command]
    public void CmdUpdatePlayerLevel(int nextLevel) {
        GameManager.instance.SendPlayerLevelUp(netId, nextLevel);
    }

    [Command]
    public void CmdUpdatePlayerOwnedPackages(IAPPackage newPackage) {
        GameManager.instance.SendUpdatePlayerOwnedPackages(netId, newPackage);
    }
    #endregion

    #region ClientRPCs
    /// <summary>
    /// Only the local player's copy reacts, and only while GameSelectionUI exists. The selector
    /// sees the auto-select screen and loses its choosing bubble, the others see the chosen game,
    /// and both get the ready button.
    /// </summary>
    [ClientRpc]
    public void RpcOnAutoSelectMiniGameStarted(String randomMiniGame) {
        if (isLocalPlayer && GameSelectionUI.instance != null) {
            if (IsGameSelector()) {
                GameSelectionUI.instance.ShowMoleAutoSelectScreen(randomMiniGame);
                _avatar.avatarAnimator.ShowChoosingGameBubble(false);
            } else {
                GameSelectionUI.instance.ShowNextGameFromServer(randomMiniGame);
            }

            GameSelectionUI.instance.ShowReadyToPlayButton();
        }
    }

    [ClientRpc]
    public void RpcShowReadyBubble(bool show) {
        // Runs on every copy of the player, so each peer shows the bubble on this avatar; it is
        // skipped while the avatar or its animator is missing.
        if (Avatar != null && Avatar.avatarAnimator != null) {
            Avatar.avatarAnimator.ShowReadyBubble(show);
        }
    }

    [ClientRpc]
    public void RpcShowSelectingGameBubble(bool show) {
        if (Avatar != null && Avatar.avatarAnimator != null) {
            Avatar.avatarAnimator.ShowChoosingGameBubble(show);
        }
    }

    /// <summary>
    /// Not limited to the local player: every copy of every player that receives it updates the
    /// shared GameSelectionUI with the same index.
    /// </summary>
    [ClientRpc]
    public void RpcSetNextMiniGame(short nextGameButtonIndex) {
        Debug.LogFormat("RpcSetNextMiniGame: GameSelectionUI exists: {0}, Player is GameSelector: {1}", GameSelectionUI.instance != null, IsGameSelector());
        if (GameSelectionUI.instance != null) {
            GameSelectionUI.instance.ShowNextGameFromServer(nextGameButtonIndex);
        }
    }

    [ClientRpc]
    public void RpcShowReadyToPlayButton() {
        if (GameSelectionUI.instance != null) {
            GameSelectionUI.instance.ShowReadyToPlayButton();
        }
    }

    /// <summary>
    /// Fills the score row for this player's rank and moves this player's avatar face into it,
    /// attaching the mini-game UI first if needed.
    /// </summary>
    [ClientRpc]
    public void RpcCreateMiniGameEndScore(string pName, byte pRank, int pScore, byte pReward, byte nrPlayers) {
        if (_miniGameUI == null) {
            AttachToMiniGameUI();
        }

        // Hides rows the session does not use. Example: maxConnections 4 and nrPlayers 2 hide rows
        // 2 and 3 and leave rows 0 and 1; nrPlayers 0, or 4 and above, hides none.
        if (nrPlayers > 0 && nrPlayers < NetworkManager.singleton.maxConnections) {
            for (int i = nrPlayers; i < NetworkManager.singleton.maxConnections; i++) {
                _miniGameUI.endGameScoreEntrys[i].gameObject.SetActive(false);
            }
        }

        // pRank is 1-based: rank 1 fills row 0, rank 3 fills row 2.
        AvatarMiniGameScore endGameScoreEntry = _miniGameUI.endGameScoreEntrys[pRank - 1];
        if (_avatarFace != null) {
            // With worldPositionStays false the face keeps its local position, rotation and scale
            // values under the new parent rather than its world placement; ResetTransform runs
            // afterwards and the face's own UI is hidden inside the row.
            _avatarFace.transform.SetParent(endGameScoreEntry.avatarFaceParent, false);
            _avatarFace.ResetTransform();
            _avatarFace.SetShowAvatarFaceUI(false);
        } else {
            Debug.LogError("_avatarFace was null! :-(");
        }

        endGameScoreEntry.playerNameText.text = pName;
        endGameScoreEntry.scoreText.text = pScore.ToString();
        // pReward is a byte, so the shown reward ranges from +0 to +255.
        endGameScoreEntry.rewardText.text = "+" + pReward;
    }

    [ClientRpc]
    public void RpcAddToTotalScore(int value) {
        NetworktotalScore = totalScore + value;
    }

    /// <summary>
    /// Only the local player reacts. In game selection 0 shows the select-game text with
    /// SetCircleSprite(false) and 1 the game-start text with SetCircleSprite(true); in other scenes
    /// the value goes to the mini-game UI unchanged.
    /// </summary>
    [ClientRpc]
    public void RpcUpdateIntruction(short instruction) {
        if (isLocalPlayer) {
            _instruction = instruction;

            if (SceneManager.GetActiveScene().name == Scenes.GameSelection) {
                if (_circleTimer != null) {
                    LocalizationKeys locKey = LocalizationKeys.INVALID;
                    switch (instruction) {
                        case 0:
                        locKey = LocalizationKeys.TimerSelectGame;
                        _circleTimer.SetCircleSprite(false);
                        break;
                        case 1:
                        locKey = LocalizationKeys.TimerGameStart;
                        _circleTimer.SetCircleSprite(true);
                        break;
                    }

                    // locKey stays INVALID when the instruction is neither 0 nor 1, so no
                    // localized text is written and the sprite is left alone.
                    if (locKey != LocalizationKeys.INVALID && _circleTimer.infoText != null) {
                        _circleTimer.infoText.text = Localization.Instance.Localize(locKey);
                    }
                }
            } else {
                if (_miniGameUI != null) {
                    _miniGameUI.UpdateInstruction(_instruction);
                }
            }
        }
    }

    [ClientRpc]
    public void RpcAllClientsReadyForMiniGame() {
        if (isLocalPlayer && _miniGameUI != null) {
            _miniGameUI.SetLoadingThingVisible(false);
        }
    }

    /// <summary>
    /// For the local player only: re-attaches the mini-game UI if needed and throws when it is
    /// still null or there is no current MiniGameController. The seed and player count are set
    /// before StartGame so they are in place when the game starts.
    /// </summary>
    [ClientRpc]
    public void RpcClientsStartTheMiniGame(int gameSessionSeed, int nrofPlayers) {
        if (isLocalPlayer) {
            if (_miniGameUI == null) {
                AttachToMiniGameUI();
                if (_miniGameUI == null) {
                    throw new NullReferenceException("Failed to attach to miniGameUI");
                }
            }
            _miniGameUI.SetClientReadyOverlayVisible(false);

            if (MiniGameController.Current != null) {
                MiniGameController.Current.SetGameSessionRandomSeed(gameSessionSeed);
                MiniGameController.Current.NumberOfPlayersInSession = nrofPlayers;
                // StartGame runs only if PlayerMemory owns the package the active scene's
                // mini-game requires; otherwise the seed and count are set but the game is not
                // started here.
                if (PlayerMemory.HasIAPPackage(MiniGameData.Instance.GetIAPPackageRequiredForMiniGame(SceneManager.GetActiveScene().name))) {
                    MiniGameController.Current.StartGame();
                }
            } else {
                throw new NullReferenceException("No MiniGameController.Current");
            }
        }
    }

    [ClientRpc]
    public void RpcClientsEndTheMiniGame() {
        if (MiniGameController.Current != null) {
            MiniGameController.Current.EndGame(false);
        } else {
            throw new NullReferenceException("No MiniGameController.Current");
        }
    }

    [ClientRpc]
    public void RpcShowMiniGameScoreWindow(int pRank) {
        if (isLocalPlayer) {
            // Relies on AttachToMiniGameUI having set _miniGameUI earlier in this scene.
            _miniGameUI.SetEndGameOverlayVisible(true);
            _miniGameUI.SetTopBarVisible(false);
            _miniGameUI.ShowEndGameMedalParticles();
        }
    }

    [ClientRpc]
    public void RpcShowTicketMachine(short ticketsRecieved) {
        if (isLocalPlayer) {
            _miniGameUI.ShowAwardTicketsCeremony(ticketsRecieved);
            PlayerMemory.Tickets += ticketsRecieved;
            PlayerMemory.SavePlayerData();
        }
    }

    [ClientRpc]
    public void RpcOnGameInProgress(string playerName) {
        if (isLocalPlayer) {
            MiniGameController.Current.StopMusic();
            MenuMusicManager.PlayWaitDuringGameLoop();
            MiniGameUI.instance.clientReadyOverlay.SetActive(false);
            if (!MiniGameUI.instance.notUnlockedGameOverlay.activeSelf) {
                MiniGameUI.instance.SetPlayersAlreadyPlayingOverlayVisible(true);
                // The duration is cast to int, which drops any fractional part, e.g. 90.7 becomes
                // 90.
                MiniGameUI.instance.playersAlreadyPlayingTimer.UpdateCountdown(new Countdown((int)MiniGameController.Current.GetGameDuration(), 60));
            }
        }
    }

    #endregion ClientRPCs

    #region HookFunctions
    /// <summary>
    /// -1 is the idle value and is ignored. Any other id plays the matching taunt item when both
    /// avatar and animator exist, then writes -1 back; on a host that write goes through the setter
    /// while the guard is set, so this hook is not entered again.
    /// </summary>
    public void OnInitiatedTaunt(long newValue) {
        if (newValue != -1) {
            Debug.Log("initiated taunt " + newValue);
            if (_avatar != null) {
                if (_avatar.avatarAnimator != null) {
                    _avatar.avatarAnimator.Taunt(StoreManager.Instance.GetTauntItem(newValue));
                } else {
                    Debug.Log("Could not play taunt, avatarAnimator is null");
                }
            } else {
                Debug.LogWarning("Could not play taunt, _avatar is null");
            }
            NetworktauntStoreEntryId = -1;
        }
    }

    public void OnGameScoreChanged(int newValue) {
        // UNet hands a hook the new value without having written the field yet, so each hook
        // stores it through its Network property first.
        NetworkgameScore = newValue;

        // Mirrors the score onto the avatar face so its own display follows this player.
        if (_avatarFace != null) {
            _avatarFace.NetworkgameScore = newValue;
        }
    }

    public void OnTotalScoreChanged(int newValue) {
        NetworktotalScore = newValue;

        if (_avatar != null) {
            _avatar.NetworktotalScore = newValue;
        }
    }

    /// <summary>
    /// Reads the old level before storing the new one. Example: -1 to 3 only sets the level tag and
    /// saves nothing; 3 to 4 saves level 4 to PlayerMemory on the local player and starts the
    /// level-up effect with playerLevel, which already holds 4 after the store.
    /// </summary>
    public void OnPlayerLevelChanged(int newValue) {
        Debug.LogFormat("PlayerLevel changed from {0} to {1}!", playerLevel, newValue);
        bool oldValueValid = playerLevel > 0;

        NetworkplayerLevel = newValue;

        if (isLocalPlayer && oldValueValid) {
            PlayerMemory.Level = newValue;
            PlayerMemory.SavePlayerData();
        }

        if (_avatar != null) {
            if (oldValueValid) {
                _avatar.StartLevelUpEffect(playerLevel);
            } else {
                _avatar.UpdatePlayerLevelTag(newValue);
            }

        }
    }

    /// <summary>
    /// On the local player the stored experience is copied to PlayerMemory.Exp; unlike the level
    /// hook, nothing is saved to disk here.
    /// </summary>
    public void OnPlayerExperienceChanged(int newValue) {
        NetworkplayerXP = newValue;
        if (isLocalPlayer) {
            PlayerMemory.Exp = playerXP;
            Debug.Log(playerName + "earned experience! Current xp: " + playerXP.ToString());
        }
    }

    public void OnCountdownChanged(Countdown newValue) {
        Networkcountdown = newValue;
        if (isLocalPlayer && _circleTimer != null) {
            // countdown already equals newValue here, since the store on the first line ran.
            _circleTimer.UpdateCountdown(countdown);
        }
    }

    /// <summary>
    /// Stores the name and copies it to the avatar's own playerName when an avatar is attached.
    /// </summary>
    public void OnPlayerNameChanged(string newValue) {
        NetworkplayerName = newValue;
        if (_avatar != null) {
            _avatar.NetworkplayerName = newValue;
        }
    }

    /// <summary>
    /// 0 unequips the lower face slot; any other id is equipped with extra arguments 0, 0. The slot
    /// hooks after this one follow the same shape, apart from hair and hat.
    /// </summary>
    public void OnFaceItemLowerChanged(long newValue) {
        NetworkfaceItemLower = newValue;
        if (_avatar != null) {
            if (newValue == 0) {
                _avatar.avatarMapper.UnequipAvatarItem(AvatarItem.AvatarItemType.FaceItemLower);
            } else {
                _avatar.avatarMapper.EquipAvatarItem(newValue, 0, 0);
            }
        }
    }

    public void OnFaceItemUpperChanged(long newValue) {
        NetworkfaceItemUpper = newValue;
        if (_avatar != null) {
            if (newValue == 0) {
                _avatar.avatarMapper.UnequipAvatarItem(AvatarItem.AvatarItemType.FaceItemUpper);
            } else {
                _avatar.avatarMapper.EquipAvatarItem(newValue, 0, 0);
            }
        }
    }

    public void OnFacePaintChanged(long newValue) {
        NetworkfacePaint = newValue;
        if (_avatar != null) {
            if (newValue == 0) {
                _avatar.avatarMapper.UnequipAvatarItem(AvatarItem.AvatarItemType.FacePaint);
            } else {
                _avatar.avatarMapper.EquipAvatarItem(newValue, 0, 0);
            }
        }
    }

    /// <summary>
    /// hair was just set to newValue, so the call passes the current hat id and the new hair id, as
    /// UpdateAppearance does.
    /// </summary>
    public void OnHairChanged(long newValue) {
        Networkhair = newValue;
        if (_avatar != null) {
            if (newValue == 0) {
                _avatar.avatarMapper.UnequipAvatarItem(AvatarItem.AvatarItemType.Hair);
            } else {
                _avatar.avatarMapper.EquipAvatarItem(newValue, hat, hair);
            }
        }
    }

    public void OnHandItemChanged(long newValue) {
        NetworkhandItem = newValue;
        if (_avatar != null) {
            if (newValue == 0) {
                _avatar.avatarMapper.UnequipAvatarItem(AvatarItem.AvatarItemType.HandItem);
            } else {
                _avatar.avatarMapper.EquipAvatarItem(newValue, 0, 0);
            }
        }
    }

    /// <summary>
    /// Mirrors OnHairChanged: hat now holds newValue, and the same hat and hair pair is passed.
    /// </summary>
    public void OnHatChanged(long newValue) {
        Networkhat = newValue;
        if (_avatar != null) {
            if (newValue == 0) {
                _avatar.avatarMapper.UnequipAvatarItem(AvatarItem.AvatarItemType.Hat);
            } else {
                _avatar.avatarMapper.EquipAvatarItem(newValue, hat, hair);
            }
        }
    }

    public void OnLegsChanged(long newValue) {
        Networklegs = newValue;
        if (_avatar != null) {
            if (newValue == 0) {
                _avatar.avatarMapper.UnequipAvatarItem(AvatarItem.AvatarItemType.Legs);
            } else {
                _avatar.avatarMapper.EquipAvatarItem(newValue, 0, 0);
            }
        }
    }

    public void OnNeckItemChanged(long newValue) {
        NetworkneckItem = newValue;
        if (_avatar != null) {
            if (newValue == 0) {
                _avatar.avatarMapper.UnequipAvatarItem(AvatarItem.AvatarItemType.NeckItem);
            } else {
                _avatar.avatarMapper.EquipAvatarItem(newValue, 0, 0);
            }
        }
    }

    public void OnShoesChanged(long newValue) {
        Networkshoes = newValue;
        if (_avatar != null) {
            if (newValue == 0) {
                _avatar.avatarMapper.UnequipAvatarItem(AvatarItem.AvatarItemType.Shoes);
            } else {
                _avatar.avatarMapper.EquipAvatarItem(newValue, 0, 0);
            }
        }
    }

    public void OnSkinChanged(long newValue) {
        Networkskin = newValue;
        if (_avatar != null) {
            if (newValue == 0) {
                _avatar.avatarMapper.UnequipAvatarItem(AvatarItem.AvatarItemType.Skin);
            } else {
                _avatar.avatarMapper.EquipAvatarItem(newValue, 0, 0);
            }
        }
    }

    public void OnUpperBodyChanged(long newValue) {
        NetworkupperBody = newValue;
        if (_avatar != null) {
            if (newValue == 0) {
                _avatar.avatarMapper.UnequipAvatarItem(AvatarItem.AvatarItemType.UpperBody);
            } else {
                _avatar.avatarMapper.EquipAvatarItem(newValue, 0, 0);
            }
        }
    }

    /// <summary>
    /// Only stores the new flags; no UI in this class reacts to package changes.
    /// </summary>
    public void OnOwnedIAPPackagesChanged(IAPPackage newValue) {
        NetworkownedIAPPackages = newValue;
    }

    /// <summary>
    /// Three cases for the local player: an Invalid selectorId locks the GUI and hides the notice;
    /// being the selector unlocks it; anyone else sees who is selecting and stays locked.
    /// </summary>
    private void UpdateSelectorUI(string selectorPlayerName) {
        if (isLocalPlayer && GameSelectionUI.instance != null) {
            if (gameSelector.selectorId == NetworkInstanceId.Invalid) {
                GameSelectionUI.instance.SetGUILocked(true);
                GameSelectionUI.instance.HideIsSelectingGame();
            } else {
                if (IsGameSelector()) {
                    GameSelectionUI.instance.HideIsSelectingGame();
                    GameSelectionUI.instance.SetGUILocked(false);
                } else {
                    GameSelectionUI.instance.ShowIsSelectingGame(selectorPlayerName);
                    GameSelectionUI.instance.SetGUILocked(true);
                }
            }
        }
    }

    /// <summary>
    /// The parameter shadows the field, so gameSelector below means the new value; IsGameSelector
    /// reads the field, which the first line has already updated. UI changes are local-player only,
    /// while the avatar's bubble updates on every copy.
    /// </summary>
    private void OnGameSelectorChanged(GameSelector gameSelector) {
        NetworkgameSelector = gameSelector;
        if (isLocalPlayer) {
            UpdateSelectorUI(gameSelector.selectorName);
        }

        if (Avatar != null) {
            Avatar.ShowGameSelectionBubble(IsGameSelector());
        }
    }
    #endregion //HookFunctions

    #region Other Functions
    /// <summary>
    /// Builds a score entry from this player's game score and name, or null before the avatar face
    /// exists. It reads connectionToClient, which UNet sets only on the server side of the object.
    /// </summary>
    public ScoreEntry GetAsScoreEntry() {
        if (avatarFaceNetId == NetworkInstanceId.Invalid) {
            return null;
        }

        return new ScoreEntry(this.connectionToClient.connectionId, gameScore, 0, 0, playerName, avatarFaceNetId);
    }

    /// <summary>
    /// Returns the union without storing it. Example: owned 0b01 with package 0b10 gives 0b11.
    /// </summary>
    public IAPPackage SetIAPPackageOwned(IAPPackage package) {
        return ownedIAPPackages | package;
    }

    /// <summary>
    /// Clears the package's bits in the returned value only: owned 0b11 with package 0b10 gives
    /// 0b01, and the field is left as it was.
    /// </summary>
    public IAPPackage UnsetIAPPackageOwned(IAPPackage package) {
        return ownedIAPPackages & ~package;
    }

    /// <summary>
    /// True only when every bit of package is owned: owned 0b01 and package 0b11 give 0b01, which
    /// is not 0b11, so false; a package of 0 always gives true.
    /// </summary>
    public bool HasIAPPackage(IAPPackage package) {
        return (ownedIAPPackages & package) == package;
    }

    /// <summary>
    /// Matches either the server-side connection to this player's client or, on a client, its
    /// connection to the server.
    /// </summary>
    public bool isPlayersConnection(NetworkConnection conn) {
        return (conn != null && connectionToClient != null && conn.connectionId == connectionToClient.connectionId)
            || (connectionToServer != null && conn.connectionId == connectionToServer.connectionId);
    }

    /// <summary>
    /// Debug text only; the selector appears in its string form and the owned packages through
    /// PlayerMemory.PackageToString.
    /// </summary>
    public string PlayerInfo() {
        return " playerName: " + playerName +
            " playerId: " + netId +
            " isClient: " + isClient +
            " isServer: " + isServer +
            " isLocal: " + isLocalPlayer + " " +
            gameSelector +
            " owned: " + PlayerMemory.PackageToString(ownedIAPPackages);
    }

    public string SceneInfo() {
        return " clientScene: " + SceneManager.GetActiveScene().name + " serverScene: " + NetworkManager.networkSceneName;
    }

    /// <summary>
    /// Only the local player's copy stops matchmaking, so quitting on a peer that holds several
    /// player objects stops it once.
    /// </summary>
    public void Disconnect() {
        if (isLocalPlayer) {
            GameManager.instance.StopMatchmakingGame();
            Debug.Log("quit");
        }
    }

    /// <summary>
    /// Undoes Start and OnStartClient: leaves ClientHelper, destroys the avatar and face game
    /// objects, and unsubscribes from the scene event so GameManager keeps no reference to a
    /// destroyed player.
    /// </summary>
    private void OnDestroy() {
        ClientHelper.Instance.RemovePlayer(this);

        if (_avatar != null) {
            Destroy(_avatar.gameObject);
        }

        if (_avatarFace != null) {
            Destroy(_avatarFace.gameObject);
        }

        GameManager.instance.clientSceneChangedEvent.RemoveListener(OnClientSceneChanged);
    }

    /// <summary>
    /// Quitting the application takes the same path as Disconnect.
    /// </summary>
    private void OnApplicationQuit() {
        Disconnect();
    }
    #endregion //Other-Functions

    #region UNET

    /// <summary>
    /// What UNet's code generator adds for the SyncVars, commands and RPCs above. The setters run the
    /// hook on a host (the server does not deserialize its own changes) under syncVarHookGuard, then
    /// mark the field's dirty bit, in declaration order. On a host, where the server and the local
    /// client are one process, a command runs at once on the server's object and an RPC on the
    /// client side of the same object.
    /// </summary>
    public NetworkInstanceId NetworkavatarNetId {
        get { return avatarNetId; }
        set {
            // Bits double per SyncVar: avatarNetId 0x1, avatarFaceNetId 0x2, totalScore 0x4,
            // gameScore 0x8, and so on up to gameSelector at 0x400000, the 23rd field; each bit
            // has to stay distinct so one field's change is not read as another's.
            base.SetSyncVar(value, ref avatarNetId, 0x1u);
        }
    }

    public NetworkInstanceId NetworkavatarFaceNetId {
        get { return avatarFaceNetId; }
        set {
            base.SetSyncVar(value, ref avatarFaceNetId, 0x2u);
        }
    }

    public int NetworktotalScore {
        get { return totalScore; }
        set {
            // The hook itself writes this property again; because the guard is already true at
            // that point, the inner write skips straight to SetSyncVar instead of calling the hook
            // once more, which would otherwise recurse without end.
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnTotalScoreChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref totalScore, 0x4u);
        }
    }

    public int NetworkgameScore {
        get { return gameScore; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnGameScoreChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref gameScore, 0x8u);
        }
    }

    public string NetworkplayerName {
        get { return playerName; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnPlayerNameChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref playerName, 0x10u);
        }
    }

    public int NetworkplayerLevel {
        get { return playerLevel; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnPlayerLevelChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref playerLevel, 0x20u);
        }
    }

    public int NetworkplayerXP {
        get { return playerXP; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnPlayerExperienceChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref playerXP, 0x40u);
        }
    }

    public long NetworktauntStoreEntryId {
        get { return tauntStoreEntryId; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnInitiatedTaunt(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref tauntStoreEntryId, 0x80u);
        }
    }

    /// <summary>
    /// No hook is attached to isReadyToPlay, so its setter only stores the value and sets bit
    /// 0x100.
    /// </summary>
    public bool NetworkisReadyToPlay {
        get { return isReadyToPlay; }
        set {
            base.SetSyncVar(value, ref isReadyToPlay, 0x100u);
        }
    }

    public long NetworkfaceItemLower {
        get { return faceItemLower; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnFaceItemLowerChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref faceItemLower, 0x200u);
        }
    }

    public long NetworkfaceItemUpper {
        get { return faceItemUpper; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnFaceItemUpperChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref faceItemUpper, 0x400u);
        }
    }

    public long NetworkfacePaint {
        get { return facePaint; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnFacePaintChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref facePaint, 0x800u);
        }
    }

    public long Networkhair {
        get { return hair; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnHairChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref hair, 0x1000u);
        }
    }

    public long NetworkhandItem {
        get { return handItem; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnHandItemChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref handItem, 0x2000u);
        }
    }

    public long Networkhat {
        get { return hat; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnHatChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref hat, 0x4000u);
        }
    }

    public long Networklegs {
        get { return legs; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnLegsChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref legs, 0x8000u);
        }
    }

    public long NetworkneckItem {
        get { return neckItem; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnNeckItemChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref neckItem, 0x10000u);
        }
    }

    public long Networkshoes {
        get { return shoes; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnShoesChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref shoes, 0x20000u);
        }
    }

    public long Networkskin {
        get { return skin; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnSkinChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref skin, 0x40000u);
        }
    }

    public long NetworkupperBody {
        get { return upperBody; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnUpperBodyChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref upperBody, 0x80000u);
        }
    }

    public Countdown Networkcountdown {
        get { return countdown; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnCountdownChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref countdown, 0x100000u);
        }
    }

    public IAPPackage NetworkownedIAPPackages {
        get { return ownedIAPPackages; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnOwnedIAPPackagesChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref ownedIAPPackages, 0x200000u);
        }
    }

    public GameSelector NetworkgameSelector {
        get { return gameSelector; }
        set {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) {
                base.syncVarHookGuard = true;
                OnGameSelectorChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref gameSelector, 0x400000u);
        }
    }

    /// <summary>
    /// The isServer check picks the path: true on the server or a host, where the body runs here
    /// with the real arguments and nothing is sent; false on a pure client, where
    /// SendCommandInternal carries the call by the command's name. Every CallCmd wrapper below has
    /// this same shape.
    /// </summary>
    public void CallCmdPlayerLogin(NetworkInstanceId playerId, string loginName, Appearance appearance, IAPPackage ownedPackages, int playerXp, int playerLevel) {
        if (isServer) {
            CmdPlayerLogin(playerId, loginName, appearance, ownedPackages, playerXp, playerLevel);
            return;
        }
        base.SendCommandInternal(new NetworkWriter(), 0, "CmdPlayerLogin");
    }

    public void CallCmdEquipAvatarItem(long storeEntryId, AvatarItem.AvatarItemType type) {
        if (isServer) {
            CmdEquipAvatarItem(storeEntryId, type);
            return;
        }
        base.SendCommandInternal(new NetworkWriter(), 0, "CmdEquipAvatarItem");
    }

    public void CallCmdUnequipAvatarItem(AvatarItem.AvatarItemType type) {
        if (isServer) {
            CmdUnequipAvatarItem(type);
            return;
        }
        base.SendCommandInternal(new NetworkWriter(), 0, "CmdUnequipAvatarItem");
    }

    public void CallCmdSetGameScore(int value) {
        if (isServer) {
            CmdSetGameScore(value);
            return;
        }
        base.SendCommandInternal(new NetworkWriter(), 0, "CmdSetGameScore");
    }

    public void CallCmdLoadScene(string sceneName, short selectedGameButtonIndex) {
        if (isServer) {
            CmdLoadScene(sceneName, selectedGameButtonIndex);
            return;
        }
        base.SendCommandInternal(new NetworkWriter(), 0, "CmdLoadScene");
    }

    public void CallCmdPlayTaunt(long tauntStoreEntryId) {
        if (isServer) {
            CmdPlayTaunt(tauntStoreEntryId);
            return;
        }
        base.SendCommandInternal(new NetworkWriter(), 0, "CmdPlayTaunt");
    }

    public void CallCmdSetPlayerReady() {
        if (isServer) {
            CmdSetPlayerReady();
            return;
        }
        base.SendCommandInternal(new NetworkWriter(), 0, "CmdSetPlayerReady");
    }

    public void CallCmdUpdatePlayerExperience(int expAmount) {
        if (isServer) {
            CmdUpdatePlayerExperience(expAmount);
            return;
        }
        base.SendCommandInternal(new NetworkWriter(), 0, "CmdUpdatePlayerExperience");
    }

    public void CallCmdUpdatePlayerLevel(int nextLevel) {
        if (isServer) {
            CmdUpdatePlayerLevel(nextLevel);
            return;
        }
        base.SendCommandInternal(new NetworkWriter(), 0, "CmdUpdatePlayerLevel");
    }

    public void CallCmdUpdatePlayerOwnedPackages(IAPPackage newPackage) {
        if (isServer) {
            CmdUpdatePlayerOwnedPackages(newPackage);
            return;
        }
        base.SendCommandInternal(new NetworkWriter(), 0, "CmdUpdatePlayerOwnedPackages");
    }

    /// <summary>
    /// NetworkServer.active is false on a pure client, so calling any of these CallRpc wrappers
    /// there only logs an error; with a server running, the RPC body runs on this object right
    /// away.
    /// </summary>
    public void CallRpcOnAutoSelectMiniGameStarted(String randomMiniGame) {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcOnAutoSelectMiniGameStarted called on client.");
            return;
        }
        RpcOnAutoSelectMiniGameStarted(randomMiniGame);
    }

    public void CallRpcShowReadyBubble(bool show) {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcShowReadyBubble called on client.");
            return;
        }
        RpcShowReadyBubble(show);
    }

    public void CallRpcSetNextMiniGame(short nextGameButtonIndex) {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcSetNextMiniGame called on client.");
            return;
        }
        RpcSetNextMiniGame(nextGameButtonIndex);
    }

    public void CallRpcShowReadyToPlayButton() {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcShowReadyToPlayButton called on client.");
            return;
        }
        RpcShowReadyToPlayButton();
    }

    public void CallRpcCreateMiniGameEndScore(string pName, byte pRank, int pScore, byte pReward, byte nrPlayers) {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcCreateMiniGameEndScore called on client.");
            return;
        }
        RpcCreateMiniGameEndScore(pName, pRank, pScore, pReward, nrPlayers);
    }

    public void CallRpcUpdateIntruction(short instruction) {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcUpdateIntruction called on client.");
            return;
        }
        RpcUpdateIntruction(instruction);
    }

    public void CallRpcAllClientsReadyForMiniGame() {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcAllClientsReadyForMiniGame called on client.");
            return;
        }
        RpcAllClientsReadyForMiniGame();
    }

    public void CallRpcClientsStartTheMiniGame(int gameSessionSeed, int nrofPlayers) {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcClientsStartTheMiniGame called on client.");
            return;
        }
        RpcClientsStartTheMiniGame(gameSessionSeed, nrofPlayers);
    }

    public void CallRpcClientsEndTheMiniGame() {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcClientsEndTheMiniGame called on client.");
            return;
        }
        RpcClientsEndTheMiniGame();
    }

    public void CallRpcShowMiniGameScoreWindow(int pRank) {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcShowMiniGameScoreWindow called on client.");
            return;
        }
        RpcShowMiniGameScoreWindow(pRank);
    }

    public void CallRpcShowTicketMachine(short ticketsRecieved) {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcShowTicketMachine called on client.");
            return;
        }
        RpcShowTicketMachine(ticketsRecieved);
    }

    public void CallRpcOnGameInProgress(string playerName) {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcOnGameInProgress called on client.");
            return;
        }
        RpcOnGameInProgress(playerName);
    }
    #endregion
}
