// The start: does what the engine does when the app is launched. It builds the first scene (an
// object holding LoadLogo), runs the frame loop, and builds each scene's objects as the scripts
// load it (scenes are engine content: this program plays that part). After a few seconds of game
// time it prints where the app is and exits, 0 when it reached the start menu with the Lobby in its
// Start state.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    const string FirstScene = "Init";

    static int Main(string[] args)
    {
        EngineLoop.Reset();
        EngineLoop.RegisterScene(FirstScene, () => new GameObject("LoadLogo").AddComponent<LoadLogo>());
        EngineLoop.RegisterScene("Logo", () => new GameObject("LogoLogic").AddComponent<LogoLogic>());
        EngineLoop.RegisterScene(Scenes.Start, BuildStartMenu);
        RegisterPrefabs();
        SceneManager.sceneLoaded += (scene, mode) => Debug.Log("Scene loaded: " + scene.name);

        EngineLoop.StartScene(FirstScene);
        EngineLoop.Run(5f);

        string scene = SceneManager.GetActiveScene().name;
        Lobby lobby = UnityEngine.Object.FindObjectOfType<Lobby>();
        Debug.Log("After " + Time.time.ToString("0.0") + " s the app is in scene '" + scene + "'" +
            (lobby != null ? ", the Lobby in its " + lobby.currentSceneState + " state." : ", without a Lobby."));
        foreach (Exception e in EngineLoop.Errors) Console.Error.WriteLine(e);
        bool inStartMenu = scene == AppSettings.AfterLogoScene && lobby != null && lobby.currentSceneState == StartSceneStates.Start;
        return inStartMenu && EngineLoop.Errors.Count == 0 ? 0 : 1;
    }

    // The prefabs the start menu's scripts load: the networked player and its avatars (GameManager
    // registers them with the client scene) and the Lobby's match list button.
    static void RegisterPrefabs()
    {
        GameObject player = EngineLoop.NewPrefab("Player");
        player.AddComponent<NetworkIdentity>();
        player.AddComponent<Player>();
        GameObject avatar = EngineLoop.NewPrefab("Avatar");
        avatar.AddComponent<NetworkIdentity>();
        avatar.AddComponent<Avatar>();
        GameObject face = EngineLoop.NewPrefab("AvatarFace");
        face.AddComponent<NetworkIdentity>();
        face.AddComponent<AvatarFace>();
        Button button = new GameObject("MatchListButton").AddComponent<Button>();
        new GameObject("Label").AddComponent<Text>().transform.SetParent(button.transform);
        EngineLoop.RegisterResource("MatchListButton", button.gameObject);
    }

    // The start menu scene's objects: the GameManager (kept across scenes; its online and offline
    // scenes as set in the inspector), the single-player manager, and the Lobby with the screens and
    // popups its events show and hide, the name entry, the group name and the group search.
    static void BuildStartMenu()
    {
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.onlineScene = Scenes.GameSelection;
        manager.offlineScene = Scenes.Start;
        new GameObject("GameManagerSinglePlayer").AddComponent<GameManagerSinglePlayer>().enabled = false;

        Lobby lobby = new GameObject("Lobby").AddComponent<Lobby>();
        Panel(lobby.startStateShow, lobby.startStateHide, "StartScreen").SetActive(true);
        Panel(lobby.avatarNameStateShow, lobby.avatarNameStateHide, "AvatarNameScreen");
        Panel(lobby.avatarCustomizationStateShow, lobby.avatarCustomizationStateHide, "AvatarCustomizationScreen");
        Panel(lobby.gameModeMenuStateShow, lobby.gameModeMenuStateHide, "GameModeMenu");
        Panel(lobby.multiplayerMenuStateShow, lobby.multiplayerMenuStateHide, "MultiplayerMenu");
        Panel(lobby.checkingInternetPopupGroupShow, lobby.checkingInternetPopupGroupHide, "CheckingInternetPopup");
        lobby.noInternetPopupWindow = Panel(lobby.checkingInternetUnavailablePopupShow, lobby.checkingInternetPopupGroupHide, "NoInternetPopup");
        lobby.updateAppPopup = Panel(lobby.outDatedAppPopupShow, lobby.outDatedAppPopupHide, "UpdateAppPopup");
        lobby.quitGamePopup = Panel(null, null, "QuitGamePopup");
        lobby.quickplayPopup = Panel(null, null, "QuickplayPopup");
        lobby.notUniqueObject = Panel(null, null, "NotUniqueNotice");
        lobby.groupClosedPopup = Panel(null, null, "GroupClosedPopup");
        lobby.serverListLoaderUI = Panel(null, null, "ServerListLoader");
        lobby.createGameLoaderUI = Panel(null, null, "CreateGameLoader");
        lobby.muteCanvas = new GameObject("MuteCanvas");
        lobby.serverListContent = new GameObject("ServerListContent").AddComponent<RectTransform>();
        lobby.createMatchButtonInactive = new GameObject("CreateMatchButtonInactive").AddComponent<Button>();
        lobby.createMatchButton = new GameObject("CreateMatchButton").AddComponent<Button>();
        new GameObject("PlayButton").AddComponent<Button>().onClick.AddPersistentListener(lobby, "OnClickedPlayButton");

        InputField nameField = new GameObject("NameInputField").AddComponent<InputField>();
        NameInputField nameEntry = nameField.gameObject.AddComponent<NameInputField>();
        nameEntry.inputField = nameField;
        nameEntry.instructionTransform = new GameObject("NameInstruction").transform;
        nameEntry.OnValidName.AddPersistentListener(lobby, "ShowAvatarCustomizationState");

        InputField groupName = new GameObject("GroupNameInputField").AddComponent<InputField>();
        groupName.onValueChanged.AddPersistentListener(lobby, "CheckGameGroupAvailability");
        StartGroupButton startGroup = lobby.createMatchButton.gameObject.AddComponent<StartGroupButton>();
        startGroup.lobby = lobby;
        startGroup.inputField = groupName;
        lobby.createMatchButton.onClick.AddPersistentListener(startGroup, "CreateMatch");

        SearchGroupField search = new GameObject("SearchGroupInputField").AddComponent<SearchGroupField>();
        search.lobby = lobby;
        search.inputField = search.gameObject.AddComponent<InputField>();
        search.inputField.onValueChanged.AddPersistentListener(search, "UpdateSearchString");
    }

    // A screen or popup, hidden until the Lobby's show event (if any) shows it.
    static GameObject Panel(UnityEventBase show, UnityEventBase hide, string name)
    {
        GameObject panel = new GameObject(name);
        panel.SetActive(false);
        if (show != null) show.AddPersistentListener(panel, "SetActive", true);
        if (hide != null) hide.AddPersistentListener(panel, "SetActive", false);
        return panel;
    }
}
