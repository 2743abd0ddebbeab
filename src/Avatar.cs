/*
 * Drives a player's avatar in the lobby circle menu. It holds the player id, total score, level
 * and name as networked fields and shows them in text labels. Init links the avatar and its Player
 * both ways, copies the player's appearance, registers the avatar's transform with CircleMenu, and
 * in some cases gives its mapper and animator to PlayerMemory. Init runs at most once, guarded by
 * _initialized. Later changes arrive through OnDeserialize or the Network* setters, whose hooks
 * refresh the labels. OnDestroy takes the transform out of the menu again.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using DG.Tweening;

public class Avatar : NetworkBehaviour
{
    /// <summary>
    /// The dirty bits for the synced fields are playerId 1, totalScore 2, playerName 4 and
    /// playerLevel 8. The Network* setters, OnSerialize and OnDeserialize all rely on this order.
    /// </summary>
    [SyncVar(hook = "OnPlayerChanged")]
    public NetworkInstanceId playerId;

    [SyncVar(hook = "OnTotalScoreChanged")]
    public int totalScore;

    [SyncVar(hook = "OnPlayerLevelChanged")]
    public int playerLevel;
    
    [SyncVar(hook = "OnPlayerNameChanged")]
    public string playerName = string.Empty;

    /// <summary>
    /// Cached once so that OnDestroy removes the same Transform reference that Init added to
    /// CircleMenu.
    /// </summary>
    private Transform _transform;
    public Text playerNameText;
    public Text totalScoreText;
    public Text playerLevelText;

    public GameObject localPlayerIndicator;
    public GameObject levelUpMessage;

    /// <summary>
    /// Both stay null until Init runs, which is why ShowGameSelectionBubble checks avatarAnimator
    /// before using it.
    /// </summary>
    [HideInInspector] public AvatarMapper avatarMapper;
    [HideInInspector] public AvatarAnimator avatarAnimator;
    
    public RectTransform avatarNameUITransform;
    private AvatarOnClickHandler onClickHandler;

    /// <summary>
    /// Set only as the last step of Init. If AddItem fails and Init throws, this stays false, so a
    /// later Init call runs the whole setup again.
    /// </summary>
    private bool _initialized;

    // Use this for initialization
    void Awake()
    {
        _transform = transform;
        onClickHandler = GetComponentInChildren<AvatarOnClickHandler>();

        // The name plate stays hidden until Init has placed the avatar in the circle menu.
        avatarNameUITransform.gameObject.SetActive(false);
    }

    public override void OnStartClient()
    {
        // Only in the game selection scene does the avatar find its player by playerId.
        // FindLocalObject returns null if the player object has not spawned yet; the player then
        // initializes this avatar when it starts.
        if (NetworkManager.networkSceneName == Scenes.GameSelection)
        {
            //Avatar instantiated before Player is ready, get reference to player via playerId
            GameObject localPlayerObject = ClientScene.FindLocalObject(this.playerId);
            if (localPlayerObject != null)
            {
                Player player = localPlayerObject.GetComponent<Player>();
                Init(player);
            }
        }

        base.OnStartClient();
    }

    /// <summary>
    /// player may be null. In that case the name and level come from PlayerMemory instead of synced
    /// data, and the player-specific steps are skipped.
    /// </summary>
    public void Init(Player player = null)
    {
        if (!_initialized)
        {
            // Repeats the caching done in Awake. Reassigning the same components is harmless if
            // Awake has already run.
            _transform = transform;
            onClickHandler = GetComponentInChildren<AvatarOnClickHandler>();

            avatarNameUITransform.gameObject.SetActive(false);

            avatarMapper = GetComponentInChildren<AvatarMapper>();
            avatarAnimator = GetComponentInChildren<AvatarAnimator>();

            // Offline avatars, and avatars with no player, count as local when added to the circle
            // menu.
            bool isLocal = true;
            if (GameManager.IsNetworkedGame() && player != null)
            {
                isLocal = player.isLocalPlayer;
            }

            // When AddItem returns false, the else branch throws. The avatar then has no menu slot
            // and is not marked initialized.
            if (CircleMenu.Instance.AddItem(_transform, isLocal))
            {
                if (player != null)
                {
                    player.UpdateAppearance(this.avatarMapper);

                    // Score and name come from this avatar's own synced fields. The level tag
                    // comes from player.playerLevel rather than this.playerLevel.
                    UpdateTotalScore(this.totalScore);
                    UpdatePlayerName(this.playerName);
                    UpdatePlayerLevelTag(player.playerLevel);
                }
                else
                {
                    UpdatePlayerName(PlayerMemory.PlayerName);
                    UpdatePlayerLevelTag(PlayerMemory.Level);
                }

                avatarNameUITransform.gameObject.SetActive(true);

                
                // The speech bubble is optional; the animator is only given one when a child has
                // it.
                AvatarSpeechBubbleAnimator speechBubbleAnimator = GetComponentInChildren<AvatarSpeechBubbleAnimator>();
                if (speechBubbleAnimator != null)
                {
                    avatarAnimator.SetSpeechBubbleAnimator(speechBubbleAnimator);
                }
                
            }
            else
            {
                throw new System.Exception("Failed to add avatar to circle menu! It is full!");
            }

            if (onClickHandler != null)
            {
                onClickHandler.Init(this);
            }
            else
            {
                Debug.LogWarning("Avatar has no click handler! Investigate!");
            }

            //Moved these two over from AvatarAnimator since they are set when this avatar is created
            if (GameManager.IsNetworkedGame() && player != null)
            {
                // In a networked game, only the local player's avatar is stored in PlayerMemory.
                // Offline, or with no player, this avatar is always stored.
                if (player.isLocalPlayer)
                {
                    PlayerMemory.Instance.avatarMapper = this.avatarMapper;
                    PlayerMemory.Instance.avatarAnimator = this.avatarAnimator;
                }

                ShowLocalPlayerIndicator(player.isLocalPlayer);
            }
            else
            {
                PlayerMemory.Instance.avatarMapper = this.avatarMapper;
                PlayerMemory.Instance.avatarAnimator = this.avatarAnimator;
            }

            if (player != null)
            {
                // Back-reference so the Player can reach this avatar.
                player.Avatar = this;

                ShowGameSelectionBubble(player.IsGameSelector());

                if (player.isLocalPlayer)
                {
                    // Only the local player's screen shows the "you are selecting" notice.
                    GameSelectionUI.instance.ShowYouSelectingGame(player.IsGameSelector());
                }
            }

            // Runs before _initialized is set. If it throws, the avatar is left uninitialized.
            CheckForLevelUp(player);

            _initialized = true;
        }
    }

    /// <summary>
    /// In a networked game, only the local player's avatar acts: it sends the new level through the
    /// player's command and logs analytics, with no local effect here. Offline, the new level is
    /// written to PlayerMemory, saved, and shown at once through StartLevelUpEffect.
    /// </summary>
    private void CheckForLevelUp(Player player)
    {
        int nextLevel;
        if (GameManager.IsNetworkedGame())
        {
            if (player != null && player.isLocalPlayer)
            {
                if (PlayerMemory.IsTimeToLevelUp(out nextLevel))
                {
                    player.CallCmdUpdatePlayerLevel(nextLevel);
                    AnimalAnalytics.OnPlayerLevelUp(nextLevel);
                }
            }
        }
        else
        {
            if (PlayerMemory.IsTimeToLevelUp(out nextLevel))
            {
                PlayerMemory.Level = nextLevel;
                PlayerMemory.SavePlayerData();
                StartLevelUpEffect(nextLevel);
                AnimalAnalytics.OnPlayerLevelUp(nextLevel);
            }
        }
    }

    public bool IsInitialized()
    {
        return _initialized;
    }

    public void ShowGameSelectionBubble(bool isShow)
    {
        if(avatarAnimator != null)
        {
            avatarAnimator.ShowChoosingGameBubble(isShow);
        }
    }

    public void ShowLocalPlayerIndicator(bool isShow)
    {
        if(localPlayerIndicator != null)
        {
            localPlayerIndicator.SetActive(isShow);
        }
    }

    /// <summary>
    /// Storing through the setter first means UpdateTotalScore reads the new value. On a host, the
    /// setter calls this hook once more with the guard set, and the guard stops any deeper
    /// re-entry.
    /// </summary>
    public void OnTotalScoreChanged(int newValue)
    {
        NetworktotalScore = newValue;
        UpdateTotalScore(totalScore);
    }

    public void OnPlayerNameChanged(string newValue)
    {
        NetworkplayerName = newValue;
        UpdatePlayerName(newValue);
    }

    public void OnPlayerLevelChanged(int newValue)
    {
        NetworkplayerLevel = newValue;
        UpdatePlayerLevelTag(newValue);
    }

    public void OnPlayerChanged(NetworkInstanceId newValue)
    {
        // Only stores the id; nothing in the display depends on it.
        NetworkplayerId = newValue;
    }

    #region UI setters
    /// <summary>
    /// Skips the update when no score label is assigned. The name and level setters below expect
    /// their labels to be assigned.
    /// </summary>
    private void UpdateTotalScore(int newValue)
    {
        if (totalScoreText != null)
        {
            totalScoreText.text = newValue.ToString();
        }
    }

    public void UpdatePlayerName(string pName)
    {
        playerNameText.text = pName;
    }

    public void UpdatePlayerLevelTag(int newValue)
    {
        // Prefixes a space, so level 3 is shown as " 3".
        playerLevelText.text = " " + newValue.ToString();
    }

    #endregion

    /// <summary>
    /// Schedules three steps with WaitAndThen, at delays of 0.5, 1 and 2.05. First the message
    /// appears and the sound plays. Then the level changes and the label gets a punch of 0.25 scale
    /// for 0.75 with 10 vibrations. Finally the message hides.
    /// </summary>
    public void StartLevelUpEffect(int nextLevel)
    {
        this.WaitAndThen(.5f, () =>
        {
            levelUpMessage.SetActive(true);
            AudioManager.Instance.PlaySFX("Sfx/LevelUp");
        });

        this.WaitAndThen(1f, () =>
        {
            // Going through the setter marks playerLevel dirty for syncing and refreshes the tag
            // through the hook path.
            this.NetworkplayerLevel = nextLevel;
            UpdatePlayerLevelTag(nextLevel);

            playerLevelText.GetComponent<RectTransform>().DOPunchScale(Vector3.one * .25f, .75f, 10, 1f);
        });

        this.WaitAndThen(2.05f, () =>
        {
            levelUpMessage.SetActive(false);
        });
    }

    private void OnDestroy()
    {
        // CircleMenu.Instance may already be gone when objects are torn down, so removal is
        // skipped in that case.
        if (CircleMenu.Instance != null)
        {
            CircleMenu.Instance.RemoveItem(_transform);
        }
    }

    #region UNET

    private void UNetVersion()
    {
    }

    /// <summary>
    /// Each Network* setter works the same way. On a host (local client active) it calls the hook
    /// once, with syncVarHookGuard raised to block recursion. Then SetSyncVar stores the value and
    /// records the field's dirty bit.
    /// </summary>
    public NetworkInstanceId NetworkplayerId
    {
        get { return playerId; }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                OnPlayerChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref playerId, 1u);
        }
    }

    public int NetworktotalScore
    {
        get { return totalScore; }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                OnTotalScoreChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref totalScore, 2u);
        }
    }

    public string NetworkplayerName
    {
        get { return playerName; }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                OnPlayerNameChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref playerName, 4u);
        }
    }

    public int NetworkplayerLevel
    {
        get { return playerLevel; }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                OnPlayerLevelChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref playerLevel, 8u);
        }
    }

    /// <summary>
    /// With forceAll, all four fields are written in fixed order with no mask. Otherwise the dirty
    /// mask is written once, followed only by the dirty fields in bit order. For example, mask 10
    /// (2|8) writes 10, then totalScore, then playerLevel. With nothing dirty, the mask 0 is
    /// written and the method returns false.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            writer.Write(playerId);
            // Ints are cast to uint for packed encoding. The reader casts back, so negative values
            // round-trip bit for bit.
            writer.WritePackedUInt32((uint)totalScore);
            writer.Write(playerName);
            writer.WritePackedUInt32((uint)playerLevel);
            return true;
        }
        bool syncVarSent = false;
        if ((base.syncVarDirtyBits & 1u) != 0u)
        {
            if (!syncVarSent)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                syncVarSent = true;
            }
            writer.Write(playerId);
        }
        if ((base.syncVarDirtyBits & 2u) != 0u)
        {
            if (!syncVarSent)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                syncVarSent = true;
            }
            writer.WritePackedUInt32((uint)totalScore);
        }
        if ((base.syncVarDirtyBits & 4u) != 0u)
        {
            if (!syncVarSent)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                syncVarSent = true;
            }
            writer.Write(playerName);
        }
        if ((base.syncVarDirtyBits & 8u) != 0u)
        {
            if (!syncVarSent)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                syncVarSent = true;
            }
            writer.WritePackedUInt32((uint)playerLevel);
        }

        if (!syncVarSent)
        {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return syncVarSent;
    }

    /// <summary>
    /// Reads must follow OnSerialize's order exactly. The initial state assigns the fields
    /// directly, without hooks, so labels are only filled when Init reads these fields. Delta
    /// updates read the mask and call the hook for each set bit.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            playerId = reader.ReadNetworkId();
            totalScore = (int)reader.ReadPackedUInt32();
            playerName = reader.ReadString();
            playerLevel = (int)reader.ReadPackedUInt32();
            return;
        }
        int dirtyBits = (int)reader.ReadPackedUInt32();
        if ((dirtyBits & 1) != 0)
        {
            OnPlayerChanged(reader.ReadNetworkId());
        }
        if ((dirtyBits & 2) != 0)
        {
            OnTotalScoreChanged((int)reader.ReadPackedUInt32());
        }
        if ((dirtyBits & 4) != 0)
        {
            OnPlayerNameChanged(reader.ReadString());
        }
        if ((dirtyBits & 8) != 0)
        {
            OnPlayerLevelChanged((int)reader.ReadPackedUInt32());
        }
    }

    #endregion
}
