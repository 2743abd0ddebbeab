// The single-player frame for the mini-games' tests: it plays the start menu's and the scene's part for all but
// the game's own objects (the kept AudioManager and GameManagerSinglePlayer with its PlayerSinglePlayer, the
// "MiniGameGUI" with its MiniGameUI, TimeBar, ScoreCounter, Multipliers, timers and result rows, the shared
// MiniGameUI/ prefabs, a main camera and the controller's music source if the game's objects leave them out).
// Usage, after EngineLoop.Reset() and a fresh Application.persistentDataPath:
//   MiniGameUI ui = MiniGameFrame.StartRound("MiniGame_X", () => { /* the game's objects, controller included */ });
//   ... play (pointer events, physics messages, EngineLoop.Step/Run), read ScoreCounter.GetCount() ...
//   int shown = MiniGameFrame.RunToEnd();  // the score in the result window; PlayerMemory.Tickets holds the reward
// MiniGameFrame.Enter loads the scene only (no wait for the start: e.g. a locked game's overlay); Register only
// registers it (for a load the game's own code makes, e.g. the selection screen's second tap).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class MiniGameFrame
{
    /// <summary>Registers the scene (the frame's GUI, then the game's objects) and the shared prefabs, without loading.</summary>
    public static void Register(string scene, Action buildGame)
    {
        foreach (string p in new[] { "x1", "x2", "x3", "Negative" }) Flash("MiniGameUI/ScoreFlash_" + p);
        foreach (string p in new[] { "x1", "x2", "x3" }) Ticker("MiniGameUI/ScoreTicker_" + p);
        EndlessTicker();
        EngineLoop.RegisterResource("Sfx/TicketMachineKaChing", AudioClip.Make("TicketMachineKaChing", 1f));
        if (AudioManager.Instance == null)
        {
            foreach (string p in new[] { "Pooled2DAudioSource", "Pooled3DAudioSource" }) EngineLoop.NewPrefab(p).AddComponent<AudioSource>();
            AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
            audio.masterMixer = new UnityEngine.Audio.AudioMixer();
            audio.music = audio.gameObject.AddComponent<AudioSource>();
            audio.sfx = audio.gameObject.AddComponent<AudioSource>();
        }
        EngineLoop.RegisterScene(scene, () =>
        {
            BuildGui();
            buildGame();
            if (Camera.main == null) new GameObject("Main Camera").AddComponent<Camera>().gameObject.tag = "MainCamera";
            MiniGameController game = MiniGameController.Current;
            if (game != null && game.musicLoopSource == null) game.musicLoopSource = game.gameObject.AddComponent<AudioSource>();
        });
    }

    /// <summary>Register, then load the scene as the selection screen would, for a single-player round.</summary>
    public static MiniGameUI Enter(string scene, Action buildGame)
    {
        Register(scene, buildGame);
        if (GameManagerSinglePlayer.instance == null)
        {
            if (!PlayerMemory.PlayerHasCreatedAvatar()) PlayerMemory.PlayerName = "Player";
            // The start menu's single-player button: the manager makes the player; the selection scene is skipped.
            new GameObject("GameManagerSinglePlayer").AddComponent<GameManagerSinglePlayer>().LoadGameSelection();
        }
        SceneManager.LoadScene(scene);
        EngineLoop.Step(2);
        return MiniGameUI.instance;
    }

    /// <summary>Enter, then the how-to and the 3-2-1 until the controller's StartGame ran.</summary>
    public static MiniGameUI StartRound(string scene, Action buildGame)
    {
        Enter(scene, buildGame);
        if (!EngineLoop.RunUntil(() => GameManagerSinglePlayer.instance.miniGameTime > 0, 10f))
            throw new InvalidOperationException("The round did not start");
        return MiniGameUI.instance;
    }

    /// <summary>Runs out the round and the ticket machine; the score shown in the result window.</summary>
    public static int RunToEnd()
    {
        MiniGameUI ui = MiniGameUI.instance;
        if (!EngineLoop.RunUntil(() => ui.endGameOverlay.activeSelf, MiniGameController.Current.GetGameDuration() + 10f))
            throw new InvalidOperationException("The result window did not show");
        EngineLoop.Run(5f);
        return int.Parse(ui.singlePlayerHighScore.activeSelf ? ui.singlePlayerHighScoreText.text : ui.singlePlayerScoreText.text);
    }

    /// <summary>Quits the running round with its back button; whether the after-game music was played.</summary>
    public static bool QuitPlaysAfterGameMusic()
    {
        MenuMusicManager music = new GameObject("MenuMusic").AddComponent<MenuMusicManager>();
        music.musicSource = music.gameObject.AddComponent<AudioSource>();
        music.afterGameLoop = AudioClip.Make("AfterGame", 1f);
        UnityEngine.EventSystems.PointerEvents.Click(MiniGameUI.instance.backButton);
        return music.musicSource.PlayedClips.Contains(music.afterGameLoop);
    }

    static void BuildGui()
    {
        GameObject root = new GameObject("MiniGameGUI", typeof(RectTransform));
        root.SetActive(false);
        MiniGameUI ui = root.AddComponent<MiniGameUI>();
        ui.scoresAndMultpliersCanvasRect = (RectTransform)root.transform;
        ui.scoresAndMultpliersCanvasRect.sizeDelta = new Vector2(1920, 1080);

        ui.topBarObject = Child(root, "TopBar");
        GameObject timeBar = Child(ui.topBarObject, "TimeBar");
        timeBar.AddComponent<Slider>();
        timeBar.AddComponent<AudioSource>();
        timeBar.AddComponent<TimeBar>();
        ScoreCounter counter = Child<ScoreCounter>(ui.topBarObject, "ScoreCounter");
        counter.multiplierAnimator = counter.gameObject.AddComponent<Animator>();
        Child<Text>(counter.gameObject, "Score");
        ui.backButton = Child(ui.topBarObject, "BackButton", false);
        ui.backButton.AddComponent<Button>().onClick.AddPersistentListener(ui, "ExitMiniGame", true);
        ui.gameScoreScrollView = Child(ui.topBarObject, "GameScoreScrollView");
        ui.highScoreGroup = Child(ui.topBarObject, "HighScoreGroup", false);
        ui.currentHighScore = Child<Text>(ui.highScoreGroup, "HighScore");

        ui.clientReadyOverlay = Child(root, "ClientReadyOverlay");
        ui.loadingThingy = Child(ui.clientReadyOverlay, "Loading");
        ui.instructions = new GameObject[4];
        for (int i = 0; i < 4; i++) ui.instructions[i] = Child(ui.clientReadyOverlay, "Instruction" + i, false);
        ui.notUnlockedGameOverlay = Child(root, "NotUnlockedGameOverlay", false);
        ui.notUnlockedWaitTimer = Timer(ui.notUnlockedGameOverlay, "WaitTimer");

        ui.scoresAndNotifications = (RectTransform)Child(root, "ScoresAndNotifications").transform;
        ui.x2Multiplier = Multiplier(ui.scoresAndNotifications.gameObject, "x2");
        ui.x3Multiplier = Multiplier(ui.scoresAndNotifications.gameObject, "x3");
        ui.bonus = Multiplier(ui.scoresAndNotifications.gameObject, "Bonus");

        GameObject end = ui.endGameOverlay = Child(root, "EndGameOverlay", false);
        ui.endScoreTimer = Timer(end, "EndScoreTimer");
        ui.endGameScoreEntrys = new System.Collections.Generic.List<AvatarMiniGameScore>();
        for (int i = 1; i <= 3; i++)
        {
            AvatarMiniGameScore row = Child<AvatarMiniGameScore>(end, "Row" + i);
            row.rankShineParticles = Child(row.gameObject, "Shine", false);
            row.playerNameText = Child<Text>(row.gameObject, "Name");
            row.scoreText = Child<Text>(row.gameObject, "Score");
            row.rewardText = Child<Text>(row.gameObject, "Reward");
            row.avatarFaceParent = Child(row.gameObject, "Face").transform;
            ui.endGameScoreEntrys.Add(row);
        }
        ui.multiplayerScoreBoard = Child(end, "MultiplayerScoreBoard");
        ui.singlePlayerButtons = Child(end, "SinglePlayerButtons", false);
        Child<Button>(ui.singlePlayerButtons, "Restart").onClick.AddPersistentListener(ui, "RestartMiniGame");
        Child<Button>(ui.singlePlayerButtons, "Exit").onClick.AddPersistentListener(ui, "ExitMiniGame", false);
        ui.singlePlayerScore = Child(end, "SinglePlayerScore", false);
        ui.singlePlayerScoreText = Child<Text>(ui.singlePlayerScore, "Value");
        ui.singlePlayerHighScore = Child(end, "SinglePlayerHighScore", false);
        ui.singlePlayerHighScoreText = Child<Text>(ui.singlePlayerHighScore, "Value");
        ui.ticketsMachineObj = Child(end, "TicketsMachine", false);
        ui.ticketMachineAudio = ui.ticketsMachineObj.AddComponent<AudioSource>();
        ui.ticketCounterText = Child<Text>(ui.ticketsMachineObj, "TicketCount");
        ui.ticketCounterTextRect = (RectTransform)ui.ticketCounterText.transform;
        ui.ticketParticles = Child<ParticleSystem>(ui.ticketsMachineObj, "Tickets");
        ui.ticketShadowPartiles = Child<ParticleSystem>(ui.ticketsMachineObj, "TicketShadows");
        root.SetActive(true);
    }

    /// <summary>A new UI child (RectTransform) of the parent: a helper for building scene objects.</summary>
    public static GameObject Child(GameObject parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    public static T Child<T>(GameObject parent, string name) where T : Component { return Child(parent, name).AddComponent<T>(); }

    static CircleTimer Timer(GameObject parent, string name)
    {
        CircleTimer timer = Child<CircleTimer>(parent, name);
        timer.circleGameObject = Child(timer.gameObject, "Circle");
        timer.circle = Child<Image>(timer.circleGameObject, "Fill");
        timer.countdownUI = Child<Text>(timer.gameObject, "Countdown");
        timer.infoText = Child<Text>(timer.gameObject, "Info");
        return timer;
    }

    static Multiplier Multiplier(GameObject parent, string name)
    {
        Multiplier m = Child<Multiplier>(parent, name);
        m.gameObject.AddComponent<Animator>();
        m.label = Child<Text>(m.gameObject, "Label");
        m.score = Child<Text>(m.gameObject, "Score");
        return m;
    }

    static void Flash(string path)
    {
        GameObject prefab = EngineLoop.NewPrefab(path);
        prefab.AddComponent<RectTransform>();
        prefab.AddComponent<Animator>();
        Child<Text>(prefab, "Text");
    }

    static void Ticker(string path)
    {
        ScoreTicker ticker = EngineLoop.NewPrefab(path).AddComponent<ScoreTicker>();
        ticker.rectTransform = ticker.gameObject.AddComponent<RectTransform>();
        ticker.scoreText = Child<Text>(ticker.gameObject, "Text");
    }

    static void EndlessTicker()
    {
        EndlessScoreTicker ticker = EngineLoop.NewPrefab("MiniGameUI/EndlessScoreTicker").AddComponent<EndlessScoreTicker>();
        ticker.rectTransform = ticker.gameObject.AddComponent<RectTransform>();
        ticker.scoreTexts = new Text[4];
        for (int i = 0; i < 4; i++) ticker.scoreTexts[i] = Child<Text>(ticker.gameObject, "Text" + i);
    }
}
