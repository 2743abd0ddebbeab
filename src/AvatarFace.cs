/*
 * Shows a player's face with a per-game score, as a networked object tied to a player by playerId.
 * On client start it finds that player and runs Init, which links both ways, copies the appearance
 * and shows the score. Outside the game selection scene, Start moves the face under the mini-game
 * score list. Score and list position arrive as synced fields whose hooks update the text and the
 * sibling index. Other methods equip items on the AvatarMapper and move its sprites onto the
 * sorting layer that SortHelper picks.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class AvatarFace : NetworkBehaviour
{
    /// <summary>
    /// Dirty bits: playerId 1, gameScore 2, siblingIndex 4. These match the Network* setters and
    /// the serializers below.
    /// </summary>
    [SyncVar(hook = "OnPlayerChanged")]
    public NetworkInstanceId playerId;

    [SyncVar(hook = "OnGameScoreChanged")]
    public int gameScore;

    [SyncVar(hook = "OnSiblingIndexChanged")]
    public int siblingIndex;

    public Text gameScoreText;
    public GameObject gameScoreObject;
    public Image localPlayerIndicator;
    /// <summary>
    /// Cached in Awake. Start throws if it is missing, and the sibling-index hook moves this
    /// transform.
    /// </summary>
    private Transform _transform;
    private bool _initialized;

    [HideInInspector] public AvatarMapper avatarMapper;

    #region Mono

    // Use this for initialization
    void Awake()
    {
        _transform = transform;
        avatarMapper = GetComponentInChildren<AvatarMapper>();
    }

    /// <summary>
    /// Expects the player object to exist on this client already. Always passes isMiniGame true, so
    /// every face started from the network turns its score object on.
    /// </summary>
    public override void OnStartClient()
    {
        GameObject localPlayerObject = ClientScene.FindLocalObject(playerId);
        Player player = localPlayerObject.GetComponent<Player>();

        Init(player, true);

        base.OnStartClient();
    }

    private void Start()
    {
        // In the game selection scene the face stays where it was spawned.
        if (SceneManager.GetActiveScene().name != Scenes.GameSelection)
        {
           GameObject avatarFaceParent = GameObject.Find("MiniGameGUI/GUI/GameScoreScrollView/Viewport/Content");
            if (avatarFaceParent == null)
            {
                // happens in mini game
                Player player = ClientScene.FindLocalObject(playerId).GetComponent<Player>();
                // Throws with scene, player and network ids so the missing score list can be
                // traced.
                throw new System.NullReferenceException(" no avatarFaceParent -  " + player.SceneInfo() + player.PlayerInfo() + " avatarFaceNetID: " + netId + " playerAvatarFaceNetId: " + player.avatarFaceNetId);
            }

            if (_transform == null)
            {
                throw new System.NullReferenceException(" no _transform");
            }
            // Passing false keeps the local layout values relative to the new parent instead of
            // preserving the world position.
            _transform.SetParent(avatarFaceParent.transform, false);
        }
    }

    #endregion

    /// <summary>
    /// Runs at most once. With a null player, only the score part runs. isMiniGame decides whether
    /// the score object is shown and filled from gameScore.
    /// </summary>
    public void Init(Player player, bool isMiniGame = true)
    {
        if (!_initialized)
        {
            if (player != null)
            {
                player.AvatarFace = this;
                player.UpdateAppearance(this.avatarMapper);
                ShowLocalPlayerIndicator(player.isLocalPlayer);
            }

            if (isMiniGame)
            {
                gameScoreObject.SetActive(true);
                // Uses the synced value already received in the initial state, since that initial
                // read calls no hooks.
                UpdateGameScore(this.gameScore);
            }

            _initialized = true;
        }
    }

    public void ShowLocalPlayerIndicator(bool isShow)
    {
        if(localPlayerIndicator != null)
        {
            localPlayerIndicator.enabled = isShow;
        }
    }

    public void OnPlayerChanged(NetworkInstanceId newValue)
    {
        NetworkplayerId = newValue;
    }

    public void OnGameScoreChanged(int newValue)
    {
        // Storing through the setter first means UpdateGameScore reads the new value. On a host,
        // the guard limits the setter's extra hook call to one.
        NetworkgameScore = newValue;
        UpdateGameScore(gameScore);
    }

    /// <summary>
    /// Reorders the face among its siblings in the score list; for example, 0 moves it to the top.
    /// </summary>
    public void OnSiblingIndexChanged(int newValue)
    {
        NetworksiblingIndex = newValue;
        _transform.SetSiblingIndex(siblingIndex);
    }

    #region UI setters
    private void UpdateGameScore(int newValue)
    {
        if (gameScoreText != null)
        {
            gameScoreText.text = newValue.ToString();
        }
    }
    #endregion

    /// <summary>
    /// A zero id is skipped. For example, (12, 0, 7) equips 12 and then 7.
    /// </summary>
    public void UpdateApperance(params long[] storeEntryIds)
    {
        for (int i = 0; i < storeEntryIds.Length; i++)
        {
            if (storeEntryIds[i] != 0)
            {
                avatarMapper.EquipAvatarItem(storeEntryIds[i]);
            }
        }
    }


    public void SetShowAvatarFaceUI(bool isShow)
    {
        gameScoreObject.SetActive(false);
    }

    /// <summary>
    /// Puts pivot and both anchors at the centre (0.5, 0.5), with zero position and zero size
    /// delta. The rect then has zero size at the parent's centre. The cast requires the transform
    /// to be a RectTransform.
    /// </summary>
    public void ResetTransform()
    {
        RectTransform rectTransform = (RectTransform)_transform;
        rectTransform.pivot = new Vector2(0.5f, 0.5f);
        rectTransform.anchorMin = rectTransform.pivot;
        rectTransform.anchorMax = rectTransform.pivot;
        rectTransform.anchoredPosition = Vector3.zero;
        rectTransform.sizeDelta = Vector2.zero;
    }

    /// <summary>
    /// Equips lower face item, upper face item, face paint, hair, hat and skin, in that order. Hair
    /// and hat are also passed together to the mapper. Returns false without equipping anything if
    /// there is no mapper.
    /// </summary>
    public bool EquipFace(long faceItemLower, long faceItemUpper, long facePaint, long hair, long hat, long skin)
    {
        if (avatarMapper != null)
        {
            avatarMapper.EquipAvatarItem(faceItemLower);
            avatarMapper.EquipAvatarItem(faceItemUpper);
            avatarMapper.EquipAvatarItem(facePaint);
            avatarMapper.EquipAvatarItem(hair, hat, hair);
            avatarMapper.EquipAvatarItem(hat, hat, hair);
            avatarMapper.EquipAvatarItem(skin);

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Fetches the mapper if it is missing. Every non-null renderer of the six item types, plus the
    /// eye and mouth renderers, is put on the sorting layer SortHelper finds for this transform.
    /// </summary>
    public void SetLayer()
    {

        if (avatarMapper == null)
        {
            avatarMapper = GetComponentInChildren<AvatarMapper>();
        }

        SortingLayer sortingLayer = SortHelper.GetSortingLayer(transform);

        SpriteRenderer[] renderers;
        AvatarItem.AvatarItemType[] types = new AvatarItem.AvatarItemType[] {
            AvatarItem.AvatarItemType.FaceItemLower,
            AvatarItem.AvatarItemType.FaceItemUpper,
            AvatarItem.AvatarItemType.FacePaint,
            AvatarItem.AvatarItemType.Hair,
            AvatarItem.AvatarItemType.Hat,
            AvatarItem.AvatarItemType.Skin,
        };

        foreach (AvatarItem.AvatarItemType avatarItem in types)
        {
            renderers = avatarMapper.GetSpriteRenderers(avatarItem);
            foreach (SpriteRenderer renderer in renderers)
            {
                if (renderer != null)
                {
                    renderer.sortingLayerID = sortingLayer.id;
                }
            }
        }

        foreach (SpriteRenderer renderer in avatarMapper.eyeRenderers)
        {
            if (renderer != null)
            {
                renderer.sortingLayerID = sortingLayer.id;
            }
        }

        foreach (SpriteRenderer renderer in avatarMapper.mouthRenderers)
        {
            if (renderer != null)
            {
                renderer.sortingLayerID = sortingLayer.id;
            }
        }
    }

    #region UNET

    private void UNetVersion()
    {
    }

    /// <summary>
    /// On a host, calls the hook once under syncVarHookGuard, then SetSyncVar stores the value and
    /// records dirty bit 1. The two setters below follow the same pattern with bits 2 and 4.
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

    public int NetworkgameScore
    {
        get { return gameScore; }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                OnGameScoreChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref gameScore, 2u);
        }
    }

    public int NetworksiblingIndex
    {
        get { return siblingIndex; }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                OnSiblingIndexChanged(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar(value, ref siblingIndex, 4u);
        }
    }

    /// <summary>
    /// With forceAll, all three fields are written without a mask. Otherwise the mask is written
    /// once, followed by each dirty field in bit order. For example, if only the sibling index
    /// changed, it writes 4 and then siblingIndex. Returns false when nothing is dirty.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            writer.Write(playerId);
            writer.WritePackedUInt32((uint)gameScore);
            writer.WritePackedUInt32((uint)siblingIndex);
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
            writer.WritePackedUInt32((uint)gameScore);
        }
        if ((base.syncVarDirtyBits & 4u) != 0u)
        {
            if (!syncVarSent)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                syncVarSent = true;
            }
            writer.WritePackedUInt32((uint)siblingIndex);
        }

        if (!syncVarSent)
        {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return syncVarSent;

    }

    /// <summary>
    /// The initial state sets the fields without hooks, so the sibling index is not applied to the
    /// transform at spawn. Deltas read the mask and call the hook for each set bit, in the same
    /// order OnSerialize wrote them.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            playerId = reader.ReadNetworkId();
            gameScore = (int)reader.ReadPackedUInt32();
            siblingIndex = (int)reader.ReadPackedUInt32();
            return;
        }
        int dirtyBits = (int)reader.ReadPackedUInt32();
        if ((dirtyBits & 1) != 0)
        {
            OnPlayerChanged(reader.ReadNetworkId());
        }
        if ((dirtyBits & 2) != 0)
        {
            OnGameScoreChanged((int)reader.ReadPackedUInt32());
        }
        if ((dirtyBits & 4) != 0)
        {
            OnSiblingIndexChanged((int)reader.ReadPackedUInt32());
        }
    }

    #endregion
}
