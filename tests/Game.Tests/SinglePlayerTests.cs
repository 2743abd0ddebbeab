/*
 * Exercises the single-player flow on the headless loop. Menu scenes are registered as builder
 * callbacks that assemble the start menu and game selection from code, and the avatar prefab is
 * created alongside them. Tests click through the menus and run basketball rounds through
 * MiniGameFrame. They then read back scene names, scores, tickets and the saved data that a loop
 * reset reloads. Each test begins with NewLaunch. The last test checks that a beaten high score
 * also reaches the online database.
 */
using System;
using System.IO;
using System.Reflection;
using Firebase.Database;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static MiniGameFrame;

public class SinglePlayerTests
{
    const string Basket = "MiniGame_BasketBall", Snake = "MiniGame_SnakeWheel";

    static void NewLaunch()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "single-" + Guid.NewGuid().ToString("N"));
        // The name is set after the data folder changes; the avatar and save tests expect to read
        // "Ada" back.
        PlayerMemory.PlayerName = "Ada";
    }

    /// <summary>
    /// Only the controller is built, because the tests set scores directly through ScoreCounter.
    /// </summary>
    static void BuildBasketball() { new GameObject("Controller").AddComponent<BasketBallGameController>(); }

    static string Scene() { return SceneManager.GetActiveScene().name; }

    // Every unset GameObject field of the component gets an inactive child named after it.
    static T WithObjects<T>(GameObject go) where T : Component
    {
        T c = go.AddComponent<T>();
        // GetFields with no flags lists only public fields, so private GameObject fields stay
        // null.
        foreach (FieldInfo f in typeof(T).GetFields())
            if (f.FieldType == typeof(GameObject) && f.GetValue(c) == null) f.SetValue(c, Child(go, f.Name, false));
        return c;
    }

    /// <summary>
    /// The scene builders run when their scene starts, while the avatar prefab is registered right
    /// away.
    /// </summary>
    static void RegisterMenus()
    {
        EngineLoop.RegisterScene(Scenes.Start, () =>
        {
            // GameManager maps its online scene to game selection and its offline scene to the
            // start menu.
            GameManager network = new GameObject("GameManager").AddComponent<GameManager>();
            network.onlineScene = Scenes.GameSelection;
            network.offlineScene = Scenes.Start;
            GameObject manager = new GameObject("GameManagerSinglePlayer");
            manager.SetActive(false);
            // The component is disabled before its object is activated. Unity then calls Awake on
            // activation, but not OnEnable or Start until it is enabled.
            manager.AddComponent<GameManagerSinglePlayer>().enabled = false;
            manager.SetActive(true);
            GameObject root = new GameObject("StartMenu");
            root.SetActive(false);
            Lobby lobby = WithObjects<Lobby>(root);
            // The persistent listener invokes Lobby.StartSinglePlayerMode by name when the button
            // is clicked.
            Child(root, "SinglePlayerButton").AddComponent<Button>().onClick.AddPersistentListener(lobby, "StartSinglePlayerMode");
            root.SetActive(true);
        });
        EngineLoop.RegisterScene(Scenes.GameSelection, () =>
        {
            GameObject menu = new GameObject("CircleMenu");
            menu.SetActive(false);
            menu.AddComponent<CircleMenu>().content = Child(menu, "Content").transform;
            // Two slots, each with a Holder child. The first test expects the avatar parented
            // under slot 0's Holder.
            for (int i = 0; i < 2; i++) Child(Child(menu.GetComponent<CircleMenu>().content.gameObject, "Slot" + i), "Holder");
            menu.SetActive(true);

            GameObject root = new GameObject("GameSelectionUI", typeof(RectTransform));
            root.SetActive(false);
            GameSelectionUI ui = WithObjects<GameSelectionUI>(root);
            ui.scrollRectTransform = (RectTransform)Child(root, "Scroll").transform;
            ui.scrollRectTransform.gameObject.AddComponent<ScrollRect>();
            ui.contnentRectTransform = (RectTransform)Child(ui.scrollRectTransform.gameObject, "Content").transform;
            ui.wagonSplashes = new[] { Child(root, "Package1Splash", false) };
            // The free wagon holds the basketball and bounce windows; Package1 holds the snake
            // game, which the tests treat as locked.
            GameObject free = Wagon(ui.contnentRectTransform.gameObject, "Free", IAPPackage.Free, Basket, "MiniGame_Bounce");
            Wagon(ui.contnentRectTransform.gameObject, "Package1", IAPPackage.Package1, Snake);
            // The high-score label sits under the basketball window; the free-round test reads
            // "High Score Value" after returning.
            GameObject highScore = Child(free.transform.Find(Basket).gameObject, "HighScore");
            Child(highScore, "High Score Value").AddComponent<Text>();
            ui.highScoreObjects = new[] { highScore };
            root.SetActive(true);
        });
        GameObject avatar = EngineLoop.NewPrefab("Avatar");
        Avatar a = avatar.AddComponent<Avatar>();
        a.avatarNameUITransform = (RectTransform)Child(avatar, "NameUI").transform;
        a.playerNameText = Child(a.avatarNameUITransform.gameObject, "Name").AddComponent<Text>();
        a.playerLevelText = Child(a.avatarNameUITransform.gameObject, "Level").AddComponent<Text>();
        a.localPlayerIndicator = Child(avatar, "LocalPlayerIndicator", false);
        GameObject rig = Child(avatar, "Rig");
        rig.AddComponent<AvatarMapper>().avatarShaderBuddy = rig.AddComponent<AvatarShaderBuddyRecolorRGB>();
        rig.AddComponent<AvatarAnimator>();
    }

    static GameObject Wagon(GameObject content, string name, IAPPackage pack, params string[] games)
    {
        // Windows are named exactly after their scene, so Tap can find a game's window with
        // GameObject.Find.
        GameObject wagon = Child(content, name);
        wagon.AddComponent<MiniGameWagon>().gamePack = pack;
        foreach (string game in games)
        {
            GameObject window = Child(wagon, game);
            Child(window, "Button").AddComponent<Button>();
            window.AddComponent<MiniGameWagonWindow>();
        }
        return wagon;
    }

    static GameSelectionUI EnterSelection()
    {
        RegisterMenus();
        EngineLoop.StartScene(Scenes.Start);
        // Two steps to settle the start menu, a click on the single-player button, then three
        // steps to land in game selection.
        EngineLoop.Step(2);
        PointerEvents.Click(GameObject.Find("SinglePlayerButton"));
        EngineLoop.Step(3);
        return GameSelectionUI.instance;
    }

    static void Tap(string game)
    {
        // Clicks the first Button under the game's window, then runs one second so the selection
        // UI can react.
        PointerEvents.Click(GameObject.Find(game).GetComponentInChildren<Button>().gameObject);
        EngineLoop.Run(1f);
    }

    [Fact]
    public void StartSinglePlayerReachesGameSelectionWithTheAvatarShown()
    {
        NewLaunch();
        EnterSelection();

        Assert.Equal(Scenes.GameSelection, Scene());
        Avatar avatar = GameManagerSinglePlayer.instance.player.playerAvatar;
        Assert.Equal("Ada", avatar.playerNameText.text);
        Assert.True(avatar.localPlayerIndicator.activeSelf);
        Assert.Same(CircleMenu.Instance.content.GetChild(0).GetChild(0), avatar.transform.parent);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void FirstTapSelectsSecondLoadsAndALockedGameShowsThePack()
    {
        NewLaunch();
        GameSelectionUI ui = EnterSelection();
        MiniGameFrame.Register(Basket, BuildBasketball);

        // A first tap on the snake game shows the locked panel. A second tap opens the overlay
        // with Package1's splash.
        Tap(Snake);
        Assert.True(ui.lockedGame.activeSelf);
        Tap(Snake);
        Assert.True(ui.wagonSplashOverlay.activeSelf && ui.wagonSplashes[0].activeSelf);
        ui.HideWagonSpashes();

        // On the basketball game, a first tap only selects it and shows play; the second loads its
        // scene. A miniGameTime above zero marks the round as running.
        Tap(Basket);
        Assert.True(ui.play.activeSelf);
        Assert.Equal(Scenes.GameSelection, Scene());
        Tap(Basket);
        Assert.Equal(Basket, Scene());
        Assert.True(EngineLoop.RunUntil(() => GameManagerSinglePlayer.instance.miniGameTime > 0, 10f));

        // Entering the snake game directly with a bare controller shows the not-unlocked overlay,
        // and the time bar never starts.
        MiniGameUI locked = MiniGameFrame.Enter(Snake, () => new GameObject("Controller").AddComponent<MiniGameController>());
        EngineLoop.Run(10f);
        Assert.True(locked.notUnlockedGameOverlay.activeSelf);
        Assert.False(TimeBar.IsCountingDown());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ATapWithThePackSplashOpenStillDoesNotStartALockedGame()
    {
        NewLaunch();
        GameSelectionUI ui = EnterSelection();

        Tap(Snake);
        Tap(Snake);
        Tap(Snake);
        Assert.Equal(Scenes.GameSelection, Scene());
        Assert.True(ui.wagonSplashOverlay.activeSelf);
    }

    [Fact]
    public void AFreeRoundCountsScoreWhileRunningRewardsTicketsAndKeepsTheBestScore()
    {
        NewLaunch();
        RegisterMenus();
        // The stored best starts at "0". The 50 counted while the timer runs stands, and the 30
        // added after it stops is ignored.
        MiniGameUI ui = MiniGameFrame.StartRound(Basket, BuildBasketball);
        Assert.Equal("0", ui.currentHighScore.text);
        ScoreCounter.UpdateCounter(50);
        Assert.True(EngineLoop.RunUntil(() => !TimeBar.IsCountingDown(), 100f));
        ScoreCounter.UpdateCounter(30);

        Assert.Equal(50, MiniGameFrame.RunToEnd());
        Assert.True(ui.singlePlayerHighScore.activeSelf);
        // 50 points earn 25 tickets, and the next round's 20 earns 10, bringing the total to 35:
        // half the score in both cases.
        Assert.Equal("+25", ui.endGameScoreEntrys[0].rewardText.text);
        Assert.Equal("25", ui.ticketCounterText.text);
        Assert.Equal(25, WonderIO.LoadObject<PlayerMemoryData>("PlayerMemoryData").tickets);

        PointerEvents.Click(GameObject.Find("Restart"));
        Assert.True(EngineLoop.RunUntil(() => GameManagerSinglePlayer.instance.miniGameTime > 0, 10f));
        ui = MiniGameUI.instance;
        Assert.Equal("50", ui.currentHighScore.text);
        ScoreCounter.UpdateCounter(20);
        Assert.Equal(20, MiniGameFrame.RunToEnd());
        Assert.True(ui.singlePlayerScore.activeSelf && !ui.singlePlayerHighScore.activeSelf);
        Assert.Equal(35, PlayerMemory.Tickets);

        PointerEvents.Click(GameObject.Find("Restart"));
        Assert.True(EngineLoop.RunUntil(() => GameManagerSinglePlayer.instance.miniGameTime > 0, 10f));
        // A round left through the back button earns no tickets, and its 90 doesn't replace the
        // best of 50 shown in game selection.
        ScoreCounter.UpdateCounter(90);
        PointerEvents.Click(MiniGameUI.instance.backButton);
        EngineLoop.Run(100f);
        Assert.Equal(Scenes.GameSelection, Scene());
        Assert.Equal(35, PlayerMemory.Tickets);
        Assert.Equal("50", GameObject.Find("High Score Value").GetComponent<Text>().text);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void SaveDataSurvivesARestart()
    {
        NewLaunch();
        // A hair value beyond 32 bits, so the save must keep the full long.
        PlayerMemory.Appearance.hair = 568196639068520450;
        MiniGameFrame.StartRound(Basket, BuildBasketball);
        ScoreCounter.UpdateCounter(100);
        MiniGameFrame.RunToEnd();
        Assert.Empty(EngineLoop.Errors);

        // Reset reloads from disk. A 100-point round has left 50 tickets, the best of 100 and 1
        // experience.
        EngineLoop.Reset();
        Assert.Equal("Ada", PlayerMemory.PlayerName);
        Assert.Equal(50, PlayerMemory.Tickets);
        Assert.Equal(100, PlayerMemory.HighScores.GetHighScoreForMiniGame(Basket));
        Assert.Equal(1, PlayerMemory.Exp);
        Assert.Equal(568196639068520450, PlayerMemory.Appearance.hair);

        // After clearing user data, a reload gives an empty name and zero tickets.
        PlayerMemory.ClearUserData();
        EngineLoop.Reset();
        Assert.Equal(("", 0), (PlayerMemory.PlayerName, PlayerMemory.Tickets));
    }

    [Fact]
    public void ABeatenHighScoreIsSentOnlineToo()
    {
        NewLaunch();
        // The user is signed in and given three steps to finish before any high score is set.
        FirebaseConnection.Instance.CreateAndSignInUser("Ada");
        EngineLoop.Step(3);

        Assert.True(PlayerMemory.HighScores.AddNewHighScoreIfBetterThanOldOne(Basket, 50));
        Assert.True(PlayerMemory.HighScores.AddNewHighScoreIfBetterThanOldOne(Basket, 80));
        EngineLoop.Step(3);
        // The database path is highscores/UID/game, with the UID read from PlayerPrefs. It holds
        // the later, better score of 80.
        Assert.Equal(80, Convert.ToInt32(FirebaseDatabase.PeekValue("highscores/" + PlayerPrefs.GetString("UID") + "/" + Basket)));
    }
}
