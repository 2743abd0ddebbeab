/*
 * Builds the store and avatar objects by hand and checks avatar creation, buying with tickets,
 * opening the store from an avatar or the taunt button, equipping across the network, and taunts.
 * Each test starts through Launch, which resets the engine loop and points saves at a temporary
 * folder; calling it again with fresh false keeps that folder, so a second launch must read back
 * what the first saved. BuildStore registers one icon template per item type and wires the store,
 * its menu manager and the buy popup into the fields the tests read. Icon finds an item's icon by
 * its private entry id, and Host sets up a hosted game-selection scene with a second, remote
 * player.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Firebase.Database;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// Item ids are offsets from the Skin id; the tests find and check store items by exactly these
    /// ids.
    /// </summary>
    const long Skin = 568196639068520448, HairShort = Skin + 2, HairCurly = Skin + 3, HatCap = Skin + 18, HatCrown = Skin + 19, Hello = Skin + 22, WellPlayed = Skin + 24;
    /// <summary>
    /// Static so that Launch(fresh: false) reuses the previous launch's folder.
    /// </summary>
    static string dataPath;
    Store store;
    StoreMenuManager menu;
    StoreBuyPopup popup;

    static void Launch(bool fresh = true)
    {
        EngineLoop.Reset();
        // A new random folder name on each fresh launch; otherwise the old path is kept.
        if (fresh) dataPath = Path.Combine(Path.GetTempPath(), "store-" + Path.GetRandomFileName());
        Application.persistentDataPath = dataPath;
    }

    static T Add<T>(GameObject parent, string name) where T : Component { return MiniGameFrame.Child(parent, name).AddComponent<T>(); }
    /// <summary>
    /// Adds n children named "0", "1" and so on, each with a T, returned in order.
    /// </summary>
    static T[] Adds<T>(GameObject parent, int n) where T : Component { return Enumerable.Range(0, n).Select(i => Add<T>(parent, "" + i)).ToArray(); }
    static void Click(Component c) { PointerEvents.Click(c.gameObject); }

    void BuildStore()
    {
        // One template per item type, skipping the first enum name; each is registered as a prefab
        // under ShopItemTemplates/ named after its type.
        foreach (string t in System.Enum.GetNames(typeof(AvatarItem.AvatarItemType)).Skip(1))
        {
            GameObject go = EngineLoop.NewPrefab("ShopItemTemplates/" + t);
            var icon = go.AddComponent<StoreIcon>();
            icon.myTransform = go.transform;
            (icon.ownedUI, icon.notOwnedUI, icon.equippedUI) = (MiniGameFrame.Child(go, "Owned"), MiniGameFrame.Child(go, "NotOwned"), MiniGameFrame.Child(go, "Equipped"));
            icon.price = Add<Text>(go, "Price");
            icon.avatarShaderBuddy = go.AddComponent<AvatarShaderBuddyRecolorRGB>();
            icon.spriteRenderers = new[] { Add<SpriteRenderer>(icon.spriteObject = MiniGameFrame.Child(go, "Sprite"), "R") };
            // A click on the template's button calls PressedButton on its icon, which is how
            // Click(Icon(...)) selects, buys or equips.
            go.AddComponent<Button>().onClick.AddPersistentListener(icon, "PressedButton");
        }
        var root = new GameObject("Store");
        store = root.AddComponent<Store>();
        store.topBar = MiniGameFrame.Child(root, "TopBar", false);
        store.closePanel = MiniGameFrame.Child(root, "ClosePanel");
        GameObject window = store.storeObj = MiniGameFrame.Child(root, "ShopWindow");
        store.storeAnim = window.AddComponent<Animator>();
        window.AddComponent<StoreAnimCloseTrigger>();
        (store.avatarClickNotification = root.AddComponent<AvatarClickNotification>()).notificationRing = MiniGameFrame.Child(root, "Ring");
        // Four tab objects for the store's tab manager.
        window.AddComponent<StoreTabManager>().tabButtonsActive = Enumerable.Range(0, 4).Select(i => MiniGameFrame.Child(window, "Tab" + i)).ToArray();
        menu = store.storeMenuManager = window.AddComponent<StoreMenuManager>();
        // Each menu object is also the parent its icons are laid out under.
        menu.tauntsContentParent = (menu.tauntsMenu = MiniGameFrame.Child(window, "Taunts")).transform;
        menu.headContentParent = (menu.headMenu = MiniGameFrame.Child(window, "Head")).transform;
        menu.bodyContentParent = (menu.bodyMenu = MiniGameFrame.Child(window, "Body")).transform;
        menu.accessoryContentParent = (menu.accessoryMenu = MiniGameFrame.Child(window, "Accessories")).transform;
        menu.tauntsTabs = new[] { MiniGameFrame.Child(window, "TauntsTab") };
        menu.shopCanvasTransform = window.transform;
        // ticketTexts[0] is the label the buying test reads the balance from.
        menu.ticketTexts.Add(Add<Text>(window, "Tickets"));
        GameObject p = MiniGameFrame.Child(null, "BuyPopup", false);
        popup = store.buyPopup = p.AddComponent<StoreBuyPopup>();
        popup.priceText = Add<Text>(p, "Price");
        popup.spriteTransform = MiniGameFrame.Child(p, "Preview").transform;
        Add<Button>(p, "Buy").onClick.AddPersistentListener(popup, "Purchase");
        // The Buy button and its inactive twin; the buying test checks that only the inactive one
        // shows when the tickets fall short.
        popup.buttonActive = p.transform.Find("Buy").gameObject;
        popup.buttonInactive = MiniGameFrame.Child(p, "BuyInactive");
        popup.storeMenuManager = menu;
    }

    // The shop window is built open; its animator's hide event closes it after the first frame.
    void FirstFrame()
    {
        EngineLoop.Step();
        CloseStore();
    }

    void CloseStore() { store.storeObj.GetComponent<StoreAnimCloseTrigger>().CallOnStoreHidden(); }

    StoreIcon Icon(long id)
    {
        // The id is private, so it is read by reflection; Single throws unless exactly one icon,
        // active or inactive, has that id.
        FieldInfo f = typeof(StoreIcon).GetField("_storeEntryId", BindingFlags.NonPublic | BindingFlags.Instance);
        return store.GetComponentsInChildren<StoreIcon>(true).Single(i => (long)f.GetValue(i) == id);
    }

    static AvatarMapper AvatarRig(GameObject go)
    {
        go.AddComponent<Animator>();
        go.AddComponent<AudioSource>();
        go.AddComponent<AvatarAnimator>();
        var mapper = go.AddComponent<AvatarMapper>();
        mapper.avatarShaderBuddy = go.AddComponent<AvatarShaderBuddyRecolorRGB>();
        // Three hair renderers and one hat renderer; the tests check that a hat disables the third
        // hair renderer and that removing it enables it again.
        mapper.hairRenderers = Adds<SpriteRenderer>(go, 3);
        mapper.hatRenderers = Adds<SpriteRenderer>(go, 1);
        return mapper;
    }

    static void NewPlayer()
    {
        Launch();
        PlayerMemory.PlayerName = "Kim";
        // Signs the player into the database; the tests build database paths from the "UID" entry
        // in PlayerPrefs.
        FirebaseConnection.Instance.CreateAndSignInUser("Kim");
    }

    // The start menu: the avatar dressed in the saved appearance, and the shop.
    AvatarMapper StartMenu()
    {
        NewPlayer();
        var keeper = new GameObject("Avatar").AddComponent<AvatarUpdatePlayerMemoryInstance>();
        keeper.avatarAnimator = (keeper.avatarMapper = AvatarRig(keeper.gameObject)).GetComponent<AvatarAnimator>();
        BuildStore();
        return keeper.avatarMapper;
    }

    // Avatar creation lists free and owned items only; the picks dress the avatar and are saved on completion.
    [Fact]
    public void AvatarCreationPicksFreeItemsAndSavesThem()
    {
        AvatarMapper mapper = StartMenu();
        var lobby = new GameObject("Lobby").AddComponent<Lobby>();
        lobby.serverListLoaderUI = lobby.createGameLoaderUI = lobby.muteCanvas = MiniGameFrame.Child(lobby.gameObject, "UI");
        // Showing the lobby's customisation state calls the store's ShowAvatarCreation through
        // this persistent listener.
        lobby.avatarCustomizationStateShow.AddPersistentListener(store, "ShowAvatarCreation");
        FirstFrame();

        lobby.ShowAvatarCustomizationState();
        EngineLoop.Step(2);
        Assert.True(menu.headMenu.activeInHierarchy);
        // In avatar creation the taunts tab and the close panel stay hidden.
        Assert.False(menu.tauntsTabs[0].activeSelf || store.closePanel.activeSelf);
        // Short hair is offered and curly hair is hidden; the buying test shows curly hair costs
        // tickets.
        Assert.True(Icon(HairShort).gameObject.activeSelf && !Icon(HairCurly).gameObject.activeSelf);
        Assert.True(Icon(Skin).equippedUI.activeSelf);

        Click(Icon(HairShort));
        menu.SelectTab(MenuTab.AccessoryItems);
        Click(Icon(HatCap));
        Assert.True(Icon(HairShort).equippedUI.activeSelf);
        // Equipping the cap disables the third hair renderer.
        Assert.False(mapper.hairRenderers[2].enabled);
        lobby.OnAvatarCreationComplete();
        Assert.Equal(StartSceneStates.GameModeMenu, lobby.currentSceneState);
        Assert.Empty(EngineLoop.Errors);

        // A relaunch on the same folder, so what PlayerMemory returns now comes from the save.
        Launch(fresh: false);
        Appearance saved = PlayerMemory.Appearance;
        // Compared in hair, hat, skin order.
        Assert.Equal(new[] { HairShort, HatCap, Skin }, new[] { saved.hair, saved.hat, saved.skin });
    }

    // Enough tickets buy a priced item or taunt (owned, saved, equipped, in the database); too few buy nothing.
    [Fact]
    public void BuyingWithTicketsTakesThePriceAndTooFewBuysNothing()
    {
        StartMenu();
        // 40 tickets are below the crown's price of 50.
        PlayerMemory.Tickets = 40;
        FirstFrame();
        store.Show(false, MenuTab.AccessoryItems);

        Click(Icon(HatCrown));
        Assert.Equal("50", popup.priceText.text);
        Assert.True(popup.buttonInactive.activeSelf && !popup.buttonActive.activeSelf);
        // Calling Purchase directly, past the hidden button, still buys nothing and takes nothing.
        popup.Purchase();
        Assert.Equal(40, PlayerMemory.Tickets);
        Assert.False(PlayerMemory.Inventory.PlayerOwnsItem(HatCrown));

        PlayerMemory.Tickets = 100;
        menu.SelectTab(MenuTab.HeadItems);
        Click(Icon(HairCurly));
        Click(popup.buttonActive.GetComponent<Button>());
        // 100 tickets less the curly hair's price leave 80, so that price is 20; the bought item
        // is equipped at once.
        Assert.Equal("80", menu.ticketTexts[0].text);
        Assert.Equal(HairCurly, PlayerMemory.Appearance.hair);
        Assert.True(Icon(HairCurly).equippedUI.activeSelf);

        menu.SelectTab(MenuTab.Taunts);
        Click(Icon(WellPlayed));
        Click(popup.buttonActive.GetComponent<Button>());
        // The taunt takes 10 more, from 80 to 70, and then shows as owned rather than not owned.
        Assert.Equal(70, PlayerMemory.Tickets);
        Assert.True(Icon(WellPlayed).ownedUI.activeSelf && !Icon(WellPlayed).notOwnedUI.activeSelf);
        EngineLoop.Step(3);
        var owned = (IDictionary)FirebaseDatabase.PeekValue("owned/" + PlayerPrefs.GetString("UID"));
        // Values are converted to long because the stored integer type may differ; they must
        // appear in purchase order.
        Assert.Equal(new[] { HairCurly, WellPlayed }, owned.Values.Cast<object>().Select(System.Convert.ToInt64));
        Assert.Empty(EngineLoop.Errors);

        Launch(fresh: false);
        // After the relaunch, the balance and the taunt are read back from the save.
        Assert.Equal(70, PlayerMemory.Tickets);
        Assert.True(PlayerMemory.Inventory.PlayerOwnsItem(WellPlayed));
    }

    // A host in the game selection scene with the local player and a remote one, both signed in with their avatars.
    Player Host(out Player remote)
    {
        NewPlayer();
        // Prefabs spawned for each player: the player object, a face and an avatar with its name
        // labels, rig and speech bubble.
        EngineLoop.NewPrefab("Player").AddComponent<Player>();
        EngineLoop.NewPrefab("AvatarFace").AddComponent<AvatarFace>();
        GameObject a = EngineLoop.NewPrefab("Avatar");
        var avatar = a.AddComponent<Avatar>();
        avatar.avatarNameUITransform = Add<RectTransform>(a, "Name");
        avatar.playerNameText = Add<Text>(a, "NameText");
        avatar.playerLevelText = Add<Text>(a, "Level");
        GameObject rig = MiniGameFrame.Child(a, "Rig");
        // The rig's collider is what a click hits; the store test checks it is switched off while
        // the store is open.
        AvatarRig(rig).gameObject.AddComponent<BoxCollider2D>();
        rig.AddComponent<AvatarOnClickHandler>();
        var bubble = Add<AvatarSpeechBubbleAnimator>(a, "Bubble");
        bubble.tauntBubbleText = Add<Text>(bubble.gameObject, "Text");
        bubble.tauntBubbleIcon = Add<Image>(bubble.gameObject, "Icon");
        // Three bubble animators; the taunt test reads the third.
        bubble.bubbles = Adds<Animator>(bubble.gameObject, 3);
        // The contents of the game-selection scene, built when the game manager loads its online
        // scene.
        EngineLoop.RegisterScene(Scenes.GameSelection, () =>
        {
            new GameObject("InputRaycastColliderManager").AddComponent<InputRaycastColliderManager>();
            GameObject circle = MiniGameFrame.Child(null, "CircleMenu", false);
            circle.AddComponent<CircleMenu>().content = MiniGameFrame.Child(circle, "Content").transform;
            // Six slots, each with a holder, under the circle menu's content child.
            for (int i = 0; i < 6; i++) MiniGameFrame.Child(MiniGameFrame.Child(circle.transform.GetChild(0).gameObject, "Slot"), "Holder");
            circle.SetActive(true);
            var ui = new GameObject("GameSelectionUI").AddComponent<GameSelectionUI>();
            ui.youSelectingGame = ui.someoneElseSelectingGame = ui.gamesOverlay = MiniGameFrame.Child(ui.gameObject, "Selecting");
            ui.enabled = false; // its mini-game menu is not built here: only its instance is looked up
            var timer = new GameObject("CircleTimer").AddComponent<CircleTimer>();
            timer.circle = (timer.circleGameObject = MiniGameFrame.Child(timer.gameObject, "Circle")).AddComponent<Image>();
            timer.countdownUI = Add<Text>(timer.gameObject, "Countdown");
            BuildStore();
            new GameObject("TauntButton").AddComponent<Button>().gameObject.AddComponent<TauntQuickButton>();
        });
        var gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.onlineScene = Scenes.GameSelection;
        gm.offlineScene = Scenes.Start;
        EngineLoop.Step();
        gm.StartHost();
        EngineLoop.Step();
        FirstFrame();
        // The server adds an external connection and its player, which signs in with only the skin
        // set.
        remote = NetworkServer.AddExternalPlayer(NetworkServer.AddExternalConnection()).GetComponent<Player>();
        gm.PlayerSignIn(remote.netId, "Bo", new Appearance(Skin), IAPPackage.Free, 0, 1);
        EngineLoop.Step(5);
        return LocalPlayer.PlayerInstance;
    }

    // The own avatar opens the store (clearing the click hint, the avatars' colliders off until it closes); others' don't.
    [Fact]
    public void OwnAvatarOrTauntButtonOpensTheStore()
    {
        Player local = Host(out Player remote);
        var mine = local.Avatar.GetComponentInChildren<AvatarOnClickHandler>();
        var theirs = remote.Avatar.GetComponentInChildren<AvatarOnClickHandler>();

        // Clicking the other player's avatar leaves the store closed.
        Click(theirs);
        Assert.False(store.storeObj.activeSelf);
        Click(mine);
        EngineLoop.Step(2);
        Assert.Equal("ShopWindowShow", store.storeAnim.PlayedStates.Last());
        Assert.True(store.topBar.activeSelf);
        Assert.False(store.avatarClickNotification.notificationRing.activeSelf);
        // Opening from the own avatar records the click in PlayerPrefs and hides the hint ring.
        Assert.Equal(1, PlayerPrefs.GetInt(PlayerPrefsHelper.hasClickedAvatar));
        Assert.False(mine.GetComponent<BoxCollider2D>().enabled || theirs.GetComponent<BoxCollider2D>().enabled);

        store.Hide();
        // Hide starts the hide animation; CloseStore then calls the handler its end event would
        // call, which turns the colliders back on.
        CloseStore();
        Assert.True(mine.GetComponent<BoxCollider2D>().enabled);

        Click(GameObject.Find("TauntButton").GetComponent<Button>());
        EngineLoop.Step(2);
        // The taunt button opens the store on the taunts menu.
        Assert.True(menu.tauntsMenu.activeInHierarchy && !menu.headMenu.activeSelf);
        Assert.Empty(EngineLoop.Errors);
    }

    // Equip and unequip in the store reach the player's SyncVars, the avatars, the database and the save.
    [Fact]
    public void EquipAndUnequipReachTheAvatarInMultiplayer()
    {
        Player local = Host(out Player remote);
        AvatarMapper mapper = local.Avatar.avatarMapper;
        // Equipped items are kept under equipped/<uid>/<item id>, with true while equipped.
        string equipped = "equipped/" + PlayerPrefs.GetString("UID") + "/";
        store.Show(false, MenuTab.HeadItems);
        EngineLoop.Step(2);

        Click(Icon(HairShort));
        menu.SelectTab(MenuTab.AccessoryItems);
        Click(Icon(HatCap));
        EngineLoop.Step(3);
        // The store choices reach the local player's hair and hat fields.
        Assert.Equal(new[] { HairShort, HatCap }, new[] { local.hair, local.hat });
        Assert.False(mapper.hairRenderers[2].enabled);
        Assert.Equal(true, FirebaseDatabase.PeekValue(equipped + HatCap));

        // Clicking the equipped cap again unequips it: hat goes to 0, the hair renderer returns
        // and the database entry is removed.
        Click(Icon(HatCap));
        EngineLoop.Step(3);
        Assert.Equal(0, local.hat);
        Assert.True(mapper.hairRenderers[2].enabled && !Icon(HatCap).equippedUI.activeSelf);
        Assert.Null(FirebaseDatabase.PeekValue(equipped + HatCap));

        // Equips for the remote player through the game manager; the change must reach that
        // player's avatar.
        GameManager.instance.PlayerEquipAvatarItem(remote.netId, HairShort, AvatarItem.AvatarItemType.Hair);
        GameManager.instance.PlayerEquipAvatarItem(remote.netId, HatCap, AvatarItem.AvatarItemType.Hat);
        Assert.False(remote.Avatar.avatarMapper.hairRenderers[2].enabled);
        store.Hide();
        CloseStore();
        Assert.Empty(EngineLoop.Errors);

        Launch(fresh: false);
        // The save keeps the short hair and an empty hat, 0.
        Assert.Equal(new[] { HairShort, 0L }, new[] { PlayerMemory.Appearance.hair, PlayerMemory.Appearance.hat });
    }

    // A taunt pressed in the store plays on the own avatar; its speech bubble shows the text for two seconds.
    [Fact]
    public void TauntShowsItsTextInTheSpeechBubble()
    {
        Player local = Host(out _);
        // Registers an audio clip under a taunt resource path before the taunt is played.
        EngineLoop.RegisterResource("Sfx/Taunts/TauntHello", AudioClip.Make("TauntHello", 1f));
        store.Show(false, MenuTab.Taunts);
        EngineLoop.Step(2);

        Click(Icon(Hello));
        EngineLoop.Step(2);
        var bubble = local.Avatar.GetComponentInChildren<AvatarSpeechBubbleAnimator>();
        Assert.Equal("Hello!", bubble.tauntBubbleText.text);
        // The third bubble is shown and the avatar's animator last played the taunt state.
        Assert.True(bubble.bubbles[2].GetBool("Show"));
        Assert.Equal("TauntHello", local.Avatar.avatarAnimator.GetComponent<Animator>().PlayedStates.Last());
        // 2.5 seconds is past the two-second bubble time, so Show is off again.
        EngineLoop.Run(2.5f);
        Assert.False(bubble.bubbles[2].GetBool("Show"));
        Assert.Empty(EngineLoop.Errors);
    }
}
