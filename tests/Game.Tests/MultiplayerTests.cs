/*
 * Runs the networked lobby and a basketball round with a hosting local player and remote players
 * added as external server connections. NewLaunch resets the engine, uses a fresh temp data
 * folder, registers the selection builder and every free mini-game scene through MiniGameFrame,
 * and builds the Player, Avatar and AvatarFace prefabs. Host starts the GameManager as host, binds
 * the local player to ada, and joins bo and cy by calling their login commands directly. Remote
 * actions are then CallCmd calls on the server-side Player objects, and links and remotes keep
 * join order, so links[0] is bo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static MiniGameFrame;

public class MultiplayerTests
{
    const string Basket = "MiniGame_BasketBall";
    /// <summary>
    /// The host's local player and the first two joined remotes; Host and HostAgain reassign them.
    /// </summary>
    Player ada, bo, cy;
    /// <summary>
    /// Server connections in join order; RemoveExternalPlayer takes one of these to drop that
    /// player.
    /// </summary>
    readonly List<NetworkConnection> links = new List<NetworkConnection>();
    readonly List<Player> remotes = new List<Player>();

    static string Scene => SceneManager.GetActiveScene().name;
    static GameSelectionUI Ui => GameSelectionUI.instance;

    static void NewLaunch()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "multi-" + Guid.NewGuid().ToString("N"));
        PlayerMemory.PlayerName = "Ada";
        EngineLoop.RegisterScene(Scenes.GameSelection, BuildSelection);
        // All free games share the same BuildGame, so whichever game is picked, its scene runs a
        // basketball controller.
        foreach (MiniGameEntry e in MiniGameData.Instance.GetAllMiniGamesInPackage(IAPPackage.Free)) Register(e.sceneName, BuildGame);
        EngineLoop.NewPrefab("Player").AddComponent<Player>();
        GameObject a = EngineLoop.NewPrefab("Avatar");
        Avatar avatar = a.AddComponent<Avatar>();
        GameObject tag = Child(a, "NameUI");
        avatar.avatarNameUITransform = (RectTransform)tag.transform;
        (avatar.playerNameText, avatar.playerLevelText, avatar.totalScoreText) = (Child<Text>(tag, "Name"), Child<Text>(tag, "Level"), Child<Text>(tag, "Total"));
        avatar.localPlayerIndicator = Child(a, "You", false);
        avatar.levelUpMessage = Child(a, "LevelUp", false);
        // Rigs and faces need an AvatarMapper paired with its recolour component, which Mapper
        // adds.
        Mapper(Child(a, "Rig")).AddComponent<AvatarAnimator>();
        // Bubble animators in the order Ready, Choosing, Taunt, which Bubble(p, i) indexes: 0 is
        // ready, 1 is choosing.
        Child<AvatarSpeechBubbleAnimator>(a, "Bubble").bubbles = new[] { "Ready", "Choosing", "Taunt" }.Select(n => Child<Animator>(a, n)).ToArray();
        GameObject f = EngineLoop.NewPrefab("AvatarFace");
        f.AddComponent<RectTransform>();
        Mapper(Child(f, "Face"));
        f.AddComponent<AvatarFace>().gameScoreObject = Child(f, "Score");
    }

    static GameObject Mapper(GameObject go)
    {
        go.AddComponent<AvatarMapper>().avatarShaderBuddy = go.AddComponent<AvatarShaderBuddyRecolorRGB>();
        return go;
    }

    /// <summary>
    /// Each part is built inactive and then activated, so its components wake up with their fields
    /// already set.
    /// </summary>
    static void BuildSelection()
    {
        GameObject menu = new GameObject("CircleMenu");
        menu.SetActive(false);
        Transform content = menu.AddComponent<CircleMenu>().content = Child(menu, "Content").transform;
        // Six slots, each with a Holder for an avatar.
        for (int i = 0; i < 6; i++) Child(Child(content.gameObject, "Slot" + i), "Holder");
        menu.SetActive(true);

        GameObject root = new GameObject("GameSelectionUI", typeof(RectTransform));
        root.SetActive(false);
        GameSelectionUI ui = root.AddComponent<GameSelectionUI>();
        // Every public GameObject field of GameSelectionUI gets an inactive child named after the
        // field, so youSelectingGame, nextGameIs, readyToPlayButton and the rest exist without
        // naming each.
        foreach (var f in typeof(GameSelectionUI).GetFields().Where(f => f.FieldType == typeof(GameObject))) f.SetValue(ui, Child(root, f.Name, false));
        ui.selectorNameText = Child<Text>(ui.someoneElseSelectingGame, "Name");
        ui.nextGameAnimator = root.AddComponent<Animator>();
        ui.readyToPlayButton.AddComponent<Button>().onClick.AddPersistentListener(ui, "PressedReadyToPlayButton");
        ui.scrollRectTransform = (RectTransform)Child(root, "Scroll").transform;
        ui.scrollRectTransform.gameObject.AddComponent<ScrollRect>();
        ui.contnentRectTransform = (RectTransform)Child(ui.scrollRectTransform.gameObject, "Content").transform;
        // One wagon for the free pack, with a window per free game named by its scene, which Tap
        // finds by name.
        GameObject wagon = Child(ui.contnentRectTransform.gameObject, "Free");
        wagon.AddComponent<MiniGameWagon>().gamePack = IAPPackage.Free;
        foreach (MiniGameEntry game in MiniGameData.Instance.GetAllMiniGamesInPackage(IAPPackage.Free))
        {
            GameObject window = Child(wagon, game.sceneName);
            Child<Button>(window, "Button");
            window.AddComponent<MiniGameWagonWindow>();
        }
        GameObject board = Child(root, "Scoreboard", false);
        LobbyScoreboard scoreboard = board.AddComponent<LobbyScoreboard>();
        // Four rows, one per possible player; each row's Package1 wagon child shows whether that
        // player owns the pack.
        for (int i = 0; i < 4; i++)
        {
            AvatarLobbyScore row = Child<AvatarLobbyScore>(board, "Row" + i);
            (row.rankShineParticles, row.playerNameText, row.rankPointsText) = (Child(row.gameObject, "Shine", false), Child<Text>(row.gameObject, "Name"), Child<Text>(row.gameObject, "Points"));
            row.playerFace = Child<AvatarFace>(row.gameObject, "Face");
            row.playerFace.gameScoreObject = Child(Mapper(row.playerFace.gameObject), "Score");
            PackageWagon pack = Child<PackageWagon>(row.gameObject, "Package1");
            (pack.gamePackage, pack.isLocalPlayersWagon) = (IAPPackage.Package1, false);
            Child(pack.gameObject, "Wagon");
            scoreboard.lobbyScoreEntrys.Add(row);
        }
        root.SetActive(true);

        CircleTimer timer = new GameObject("CircleTimer").AddComponent<CircleTimer>();
        timer.circle = Child<Image>(timer.circleGameObject = Child(timer.gameObject, "Circle"), "Fill");
        (timer.countdownUI, timer.infoText) = (Child<Text>(timer.gameObject, "Countdown"), Child<Text>(timer.gameObject, "Info"));
    }

    // A mini-game scene as in multiplayer: the avatar faces' score list, and a result row for each of maxConnections (4).
    static void BuildGame()
    {
        new GameObject("Controller").AddComponent<BasketBallGameController>();
        GameObject gui = MiniGameUI.instance.gameObject;
        Child(Child(Child(Child(gui, "GUI"), "GameScoreScrollView"), "Viewport"), "Content");
        List<AvatarMiniGameScore> rows = MiniGameUI.instance.endGameScoreEntrys;
        // The frame builds three result rows; a copy of the third under the same parent makes the
        // fourth.
        rows.Add(UnityEngine.Object.Instantiate(rows[2].gameObject, rows[2].transform.parent).GetComponent<AvatarMiniGameScore>());
    }

    void Host(IAPPackage boPacks = IAPPackage.Free)
    {
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        (gm.onlineScene, gm.offlineScene) = (Scenes.GameSelection, Scenes.Start);
        // One step before StartHost lets the GameManager start; three more bring the host's local
        // player up.
        EngineLoop.Step();
        gm.StartHost();
        EngineLoop.Step(3);
        ada = LocalPlayer.PlayerInstance;
        bo = Join("Bo", boPacks);
        cy = Join("Cy");
    }

    Player Join(string name, IAPPackage packs = IAPPackage.Free)
    {
        // Each remote player is an external connection given a Player, whose login command sets
        // its name and packs.
        links.Add(NetworkServer.AddExternalConnection());
        Player p = NetworkServer.AddExternalPlayer(links[^1]).GetComponent<Player>();
        p.CallCmdPlayerLogin(p.netId, name, new Appearance(568196639068520448), packs, 0, 1);
        EngineLoop.Step(2);
        remotes.Add(p);
        return p;
    }

    static void Tap(string game)
    {
        // Clicks the button inside the named object; the half second lets the selection UI react.
        // The first tap on a game does not pick it, the second confirms it.
        PointerEvents.Click(GameObject.Find(game).GetComponentInChildren<Button>().gameObject);
        EngineLoop.Run(0.5f);
    }

    /// <summary>
    /// Read from the bubble animator's Show flag.
    /// </summary>
    static bool Bubble(Player p, int i) { return p.Avatar.GetComponentInChildren<AvatarSpeechBubbleAnimator>().bubbles[i].GetBool("Show"); }

    // Whether each RpcSetNextMiniGame a pick makes went to the selector, from its log line.
    static List<string> Told(Action pick)
    {
        var told = new List<string>();
        Action<string> output = Debug.Output;
        Debug.Output = line => { if (line.StartsWith("RpcSetNextMiniGame")) told.Add(line.Substring(line.LastIndexOf(' ') + 1)); output(line); };
        try { pick(); } finally { Debug.Output = output; }
        return told;
    }

    // Ada picks basketball, all are ready, the 3-2-1 (the instructions shown), then the scores.
    List<int> PlayRound(int adaScore, int boScore, int cyScore)
    {
        Tap(Basket);
        Tap(Basket);
        PointerEvents.Click(Ui.readyToPlayButton);
        // The remotes ready through their commands; the round loads once all three are ready.
        remotes.ForEach(p => p.CallCmdSetPlayerReady());
        Assert.True(EngineLoop.RunUntil(() => Scene == Basket, 5f));
        var shown = new List<int>();
        // Each frame records which instruction panel is active, -1 for none, until the time bar
        // counts down; the distinct non-negative indices come back in order, e.g. 2, 1, 0.
        Assert.True(EngineLoop.RunUntil(() => { shown.Add(Array.FindIndex(MiniGameUI.instance.instructions, g => g.activeSelf)); return TimeBar.IsCountingDown(); }, 20f));
        // Ada's score goes through the local counter, the remotes' through their commands.
        ScoreCounter.UpdateCounter(adaScore);
        bo.CallCmdSetGameScore(boScore);
        cy.CallCmdSetGameScore(cyScore);
        return shown.Where(i => i >= 0).Distinct().ToList();
    }

    // Sign-in, the first player selects; the pick tells the others and shows everyone the ready button.
    [Fact]
    public void TheFirstPlayerSelectsAndThePickReadiesEveryone()
    {
        NewLaunch();
        Host();

        // Each avatar's name tag shows its login name.
        Assert.Equal(new[] { "Ada", "Bo", "Cy" }, new[] { ada, bo, cy }.Select(p => p.Avatar.playerNameText.text));
        // The host, the first to join, is the selector.
        Assert.True(ada.IsGameSelector() && !bo.IsGameSelector() && !cy.IsGameSelector());
        Assert.True(Ui.youSelectingGame.activeSelf && Bubble(ada, 1) && !Bubble(bo, 1));

        Tap(Basket);
        Assert.False(Ui.readyToPlayButton.activeSelf);
        // The second tap confirms the pick; it logs two RPC lines, both ending in False.
        Assert.Equal(new[] { "False", "False" }, Told(() => Tap(Basket)));
        Assert.True(Ui.nextGameIs.activeSelf && Ui.readyToPlayButton.activeSelf);

        PointerEvents.Click(Ui.readyToPlayButton);
        Assert.True(Bubble(ada, 0) && !Bubble(bo, 0));
        Assert.False(Ui.readyToPlayButton.activeSelf);
        // A not-ready message from the game manager clears both the flag and the ready bubble.
        GameManager.instance.SendPlayerIsReady(ada.netId, false);
        Assert.False(ada.isReadyToPlay || Bubble(ada, 0));

        // An avatar set up with no player is a local one, in a networked game too.
        Avatar spare = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Avatar")).GetComponent<Avatar>();
        spare.Init();
        Assert.True(spare.IsInitialized());
        Assert.Empty(EngineLoop.Errors);
    }

    // A round: results by rank, rewards, tickets, totals; back to selection with the next selector, whose pick tells the others.
    [Fact]
    public void ARoundRanksRewardsAndReturnsToSelectionWithTheNextSelector()
    {
        NewLaunch();
        Host();
        // Scores 50, 10 and 120 for Ada, Bo and Cy.
        Assert.Equal(new[] { 2, 1, 0 }, PlayRound(50, 10, 120));
        Assert.True(MiniGameController.Current.GetSessionRandomSeed() != 0 && MiniGameController.Current.NumberOfPlayersInSession == 3);
        float start = Time.time;
        MiniGameUI ui = MiniGameUI.instance;

        Assert.True(EngineLoop.RunUntil(() => ui.endGameOverlay.activeSelf, 100f));
        // The result window shows 90 to 91.5 simulated seconds after the countdown began.
        Assert.InRange(Time.time - start, 90f, 91.5f);
        var rows = ui.endGameScoreEntrys;
        // Ranked by score: Cy with 120 earns +6, Ada +4, Bo +2; with three players the fourth row
        // stays hidden.
        Assert.Equal(new[] { "Cy 120 +6", "Ada 50 +4", "Bo 10 +2" }, rows.Take(3).Select(r => r.playerNameText.text + " " + r.scoreText.text + " " + r.rewardText.text));
        Assert.False(rows[3].gameObject.activeSelf);
        // Ada's face is moved into her result row, the second.
        Assert.Same(rows[1].avatarFaceParent, ada.AvatarFace.transform.parent);

        EngineLoop.Run(4f);
        // Four seconds into the results the turn has passed to Bo, the next player in join order.
        Assert.True(bo.IsGameSelector() && ada.gameSelector.selectorName == "Bo");
        // The ticket machine has counted to 25, and the same 25 is saved in PlayerMemoryData.
        Assert.Equal("25", ui.ticketCounterText.text);
        Assert.Equal(25, WonderIO.LoadObject<PlayerMemoryData>("PlayerMemoryData").tickets);
        Assert.True(EngineLoop.RunUntil(() => Scene == Scenes.GameSelection, 10f));
        // Selection returns 101 to 102.5 seconds after the countdown began.
        Assert.InRange(Time.time - start, 101f, 102.5f);
        EngineLoop.Step(3);
        // Totals now equal the round's rewards: Ada 4, Bo 2, Cy 6.
        Assert.Equal(new[] { "4", "2", "6" }, new[] { ada, bo, cy }.Select(p => p.Avatar.totalScoreText.text));
        Assert.True(Ui.someoneElseSelectingGame.activeSelf && Bubble(bo, 1));
        Assert.Equal("Bo", Ui.selectorNameText.text);

        // With Bo selecting, his load command is the pick, and the selection UI then shows
        // everyone the next game and the ready button.
        Assert.Equal(new[] { "False", "False" }, Told(() => bo.CallCmdLoadScene(Basket, 0)));
        EngineLoop.Run(1f);
        Assert.True(Ui.nextGameIs.activeSelf && Ui.readyToPlayButton.activeSelf);
        Assert.Empty(EngineLoop.Errors);
    }

    void ToSecondRound()
    {
        // One round with the scores 50, 10 and 120, giving the totals Ada 4, Bo 2, Cy 6 that later
        // tests check, then up to 120 s to get back to selection.
        PlayRound(50, 10, 120);
        Assert.True(EngineLoop.RunUntil(() => Scene == Scenes.GameSelection, 120f));
        EngineLoop.Step(3);
    }

    // From the second round, no pick within the countdown picks a free game.
    [Fact]
    public void WithoutAPickInTimeAFreeGameIsPicked()
    {
        NewLaunch();
        Host();
        // In the first round no pick is forced: after 25 seconds the host is still in selection.
        EngineLoop.Run(25f);
        Assert.Equal(Scenes.GameSelection, Scene);
        ToSecondRound();

        // From the second round the selector has about 20 seconds: at 19.5 s nothing is picked, by
        // 20.5 s a game is and the timer reads Game starts in.
        EngineLoop.Run(19.5f);
        Assert.False(Ui.readyToPlayButton.activeSelf);
        EngineLoop.Run(1f);
        Assert.True(Ui.readyToPlayButton.activeSelf && Ui.nextGameIs.activeSelf && !Ui.someoneElseSelectingGame.activeSelf);
        Assert.Equal("Game starts in", GameObject.Find("CircleTimer").GetComponent<CircleTimer>().infoText.text);
        // Within 31 more seconds a free mini-game loads, though no one pressed ready.
        Assert.True(EngineLoop.RunUntil(() => Scene != Scenes.GameSelection, 31f));
        Assert.StartsWith("MiniGame_", Scene);
        Assert.Equal(IAPPackage.Free, MiniGameData.Instance.GetIAPPackageRequiredForMiniGame(Scene));
        Assert.Empty(EngineLoop.Errors);
    }

    // Experience reaching the next level raises it, with its effect; single player saves it at once.
    [Fact]
    public void ExperienceReachingTheNextLevelRaisesIt()
    {
        NewLaunch();
        // Exp 4 plus the round's gain makes 5, which raises Ada to level 2 and saves it.
        PlayerMemory.Exp = 4;
        Host();
        ToSecondRound();
        Assert.Equal(5, PlayerMemory.Exp);
        Assert.True(EngineLoop.RunUntil(() => ada.playerLevel == 2, 2f));
        Assert.Equal(2, WonderIO.LoadObject<PlayerMemoryData>("PlayerMemoryData").level);
        // The level-up message is shown after 0.6 s, the new level text by 1.1 s, and the message
        // is gone by 2.1 s.
        EngineLoop.Run(0.6f);
        Assert.True(ada.Avatar.levelUpMessage.activeSelf);
        EngineLoop.Run(0.5f);
        Assert.Equal(" 2", ada.Avatar.playerLevelText.text);
        EngineLoop.Run(1f);
        Assert.False(ada.Avatar.levelUpMessage.activeSelf);
        Assert.Empty(EngineLoop.Errors);

        NewLaunch();
        // Single player with Exp 10: loading game selection saves level 3 at once, and the avatar
        // shows it within 1.1 s.
        PlayerMemory.Exp = 10;
        new GameObject("GameManagerSinglePlayer").AddComponent<GameManagerSinglePlayer>().LoadGameSelection();
        EngineLoop.Step(2);
        Assert.Equal(3, WonderIO.LoadObject<PlayerMemoryData>("PlayerMemoryData").level);
        EngineLoop.Run(1.1f);
        Assert.Equal(" 3", GameManagerSinglePlayer.instance.player.playerAvatar.playerLevelText.text);
        Assert.Empty(EngineLoop.Errors);
    }

    // The scoreboard lists every player by total score with their packs.
    [Fact]
    public void ScoreboardListsEveryPlayerWithTotalAndPacks()
    {
        NewLaunch();
        // Only Bo owns Package1.
        Host(IAPPackage.Free | IAPPackage.Package1);
        ToSecondRound();
        LobbyScoreboard board = Ui.transform.Find("Scoreboard").GetComponent<LobbyScoreboard>();
        board.gameObject.SetActive(true);

        var rows = board.lobbyScoreEntrys;
        // Rows by total: Cy 6, Ada 4, Bo 2; the fourth row is hidden.
        Assert.Equal(new[] { "Cy 6", "Ada 4", "Bo 2" }, rows.Take(3).Select(r => r.playerNameText.text + " " + r.rankPointsText.text));
        Assert.False(rows[3].gameObject.activeSelf);
        // The Package1 wagon shows only in Bo's row, the third.
        Assert.Equal(new[] { false, false, true }, rows.Take(3).Select(r => r.GetComponentInChildren<PackageWagon>().transform.GetChild(0).gameObject.activeSelf));
        // Only the second row, Ada's, shows the shine.
        Assert.Equal(new[] { false, true, false }, rows.Take(3).Select(r => r.rankShineParticles.activeSelf));
        Assert.Empty(EngineLoop.Errors);
    }

    // A host who leaves at the results, or after a pick, starts the next match afresh: no score carried over, a new pick taken.
    [Fact]
    public void AHostsNextMatchStartsAfresh()
    {
        NewLaunch();
        Host();
        PlayRound(50, 10, 120);
        Assert.True(EngineLoop.RunUntil(() => MiniGameUI.instance.endGameOverlay.activeSelf, 100f));
        // Leaving at the results and hosting again resets Ada's total to 0.
        HostAgain();
        Assert.Equal(0, ada.totalScore);
        Tap(Basket);
        Tap(Basket);
        // After a confirmed pick, hosting again needs the pick made anew before the ready button
        // shows.
        HostAgain();
        Tap(Basket);
        Tap(Basket);
        Assert.True(Ui.readyToPlayButton.activeSelf);
        Assert.Empty(EngineLoop.Errors);
    }

    void HostAgain()
    {
        // Pausing ends the hosted match; StartHost on the kept GameManager hosts a new one, and
        // ada is rebound to the new local player object.
        Application.SendPause(true);
        EngineLoop.Step(3);
        GameManager.instance.StartHost();
        EngineLoop.Step(3);
        ada = LocalPlayer.PlayerInstance;
    }

    // A leaving player's objects go; the selector's turn passes to the next, anyone else's leaving keeps it.
    [Fact]
    public void ALeavingPlayerIsRemovedAndTheTurnPassesOn()
    {
        NewLaunch();
        Host();
        // Dee joins fourth, so links[2] is Dee.
        Player dee = Join("Dee");
        PlayRound(50, 10, 120);
        // Wait for the turn to pass to Bo after the round.
        Assert.True(EngineLoop.RunUntil(() => ada.gameSelector.selectorName == "Bo", 100f));
        AvatarFace face = bo.AvatarFace;
        // links[0] is Bo: his Player and AvatarFace are destroyed, which Unity's == reports as
        // null, and the turn moves to Cy.
        NetworkServer.RemoveExternalPlayer(links[0]);
        EngineLoop.Step();
        Assert.True(bo == null && face == null);
        Assert.True(cy.IsGameSelector() && ada.gameSelector.selectorName == "Cy");
        // Dee was not selecting, so Cy keeps the turn and two players remain.
        NetworkServer.RemoveExternalPlayer(links[2]);
        EngineLoop.Step();
        Assert.True(dee == null && cy.IsGameSelector());
        Assert.Equal(2, ClientHelper.Instance.GetPlayersCount());

        Assert.True(EngineLoop.RunUntil(() => Scene == Scenes.GameSelection, 20f));
        EngineLoop.Step(3);
        Assert.Equal("Cy", Ui.selectorNameText.text);
        // The circle holds only the two remaining avatars.
        Assert.Equal(2, CircleMenu.Instance.content.GetComponentsInChildren<Avatar>().Length);
        Assert.Equal(new[] { "False" }, Told(() => cy.CallCmdLoadScene(Basket, 0)));
        Assert.Empty(EngineLoop.Errors);
    }

    // The avatar circle: four slots; a fast flick ending just past a slot comes to rest on a slot, and a player leaving
    // while the menu is turned past the smaller range keeps the next drag where the finger moves it.
    [Fact]
    public void TheAvatarCircleRestsOnASlotAndFollowsTheDragAfterAPlayerLeaves()
    {
        NewLaunch();
        Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
        (cam.orthographic, cam.tag) = (true, "MainCamera");
        cam.transform.position = new Vector3(0, 0, -10);
        GameObject menu = new GameObject("CircleMenu");
        menu.SetActive(false);
        CircleMenu circle = menu.AddComponent<CircleMenu>();
        circle.content = Child(menu, "Content").transform;
        // Four slots at (0,-1), (1,0), (0,1) and (-1,0) as i goes from 0 to 3, with z equal to i.
        for (int i = 0; i < 4; i++) Child(Child(circle.content.gameObject, "Slot" + i), "Holder").transform.parent.localPosition = new Vector3(i % 2 * (2 - i), (i + 1) % 2 * (i - 1), i);
        menu.SetActive(true);
        Transform[] items = new Transform[4];
        for (int i = 0; i < 4; i++) circle.AddItem(items[i] = new GameObject("Avatar" + i).transform, false);
        EngineLoop.Step();
        float perDegree = Mathf.Sqrt(3f) / 90f; // slot 0 to slot 1, as the menu turns drags into degrees
        // Screen point for a drag of the given degrees along x.
        Vector2 At(float degrees) { return cam.WorldToScreenPoint(new Vector3(degrees * perDegree, 0, 0)); }
        float Angle() { return Mathf.DeltaAngle(0f, circle.content.eulerAngles.z); }

        // The finger goes to -2 then to 1.5 degrees; after a second the flick has come to rest on
        // slot 0.
        PointerEventData drag = PointerEvents.BeginDrag(menu, PointerEvents.NewPointer(At(0)));
        PointerEvents.Drag(drag, At(-2f));
        PointerEvents.Drag(drag, At(1.5f));
        PointerEvents.EndDrag(drag);
        EngineLoop.Run(1f);
        Assert.Equal(0f, Angle(), 1);

        circle.RemoveItem(items[3]);
        // With three items left, a fast swipe of 120 degrees rests on the next slot, at 90.
        PointerEvents.Swipe(menu, At(0), At(120f), 20, null, -1, 1);
        EngineLoop.Run(1f);
        Assert.Equal(90f, Angle(), 1);
        // Removing another item while turned past the two-item range brings the menu back to 0.
        circle.RemoveItem(items[2]);
        Assert.Equal(0f, Angle(), 1);
        // A new drag to -10 degrees then turns the menu exactly as far as the finger.
        drag = PointerEvents.BeginDrag(menu, PointerEvents.NewPointer(At(0)));
        PointerEvents.Drag(drag, At(-10f));
        Assert.Equal(-10f, Angle(), 1);
        Assert.Empty(EngineLoop.Errors);
    }
}
