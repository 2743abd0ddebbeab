/*
 * Exercises the start-menu Lobby end to end against the EngineLoop harness. Launch resets the
 * engine, points persistent data at a fresh temp folder, registers the prefabs, the match-list
 * button and the two scene builders, then loads the start scene. BuildStartMenu ties each Lobby
 * state's show and hide events to a named panel object, so tests read the menu state with
 * On(name); GameObject.Find only finds active objects. The static fields hold the most recently
 * built scene's Lobby and input fields for the tests to type into. The internet check goes through
 * an HTTP proxy on a loopback port chosen at load, and one test serves that port with a stub
 * listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Firebase.Auth;
using Firebase.Database;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LobbyTests
{
    /// <summary>
    /// Reassigned by every BuildStartMenu run, so after a scene reload it refers to the new scene's
    /// Lobby.
    /// </summary>
    static Lobby lobby;
    static InputField nameField, groupField, searchField;
    static SearchGroupField search;
    // One proxy for the process: web requests keep the default proxy the first one saw.
    static readonly int Port = FreePort();
    /// <summary>
    /// Points at loopback on Port, where nothing listens until the connectivity test starts its
    /// listener, which is why the first internet check in that test ends on the offline popup.
    /// </summary>
    static readonly WebProxy Proxy = new WebProxy("http://127.0.0.1:" + Port);

    /// <summary>
    /// Binding to port 0 lets the OS pick an unused loopback port; the listener is stopped at once
    /// so the same port can be bound again later by the stub server.
    /// </summary>
    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>
    /// Objects start inactive by default, so On(name) reports false until a Lobby event shows them.
    /// </summary>
    static GameObject Go(string name, bool active = false)
    {
        var g = new GameObject(name);
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// Adds persistent listeners that call GameObject.SetActive(true) on show and SetActive(false)
    /// on hide. The Offline panel is given the checking popup's hide event, so hiding the check
    /// also hides the offline message.
    /// </summary>
    static GameObject Panel(UnityEventBase show, UnityEventBase hide, string name, bool active = false)
    {
        GameObject g = Go(name, active);
        show.AddPersistentListener(g, "SetActive", true);
        hide?.AddPersistentListener(g, "SetActive", false);
        return g;
    }

    /// <summary>
    /// Puts the Selectable on its own object; given a target, the named method becomes a persistent
    /// listener on an InputField's onValueChanged, otherwise on a Button's onClick, so T must be
    /// one of those two when a target is passed.
    /// </summary>
    static T Ui<T>(string name, UnityEngine.Object target = null, string method = null) where T : Selectable
    {
        T ui = new GameObject(name).AddComponent<T>();
        if (target != null) ((UnityEventBase)(ui as InputField)?.onValueChanged ?? (ui as Button).onClick).AddPersistentListener(target, method);
        return ui;
    }

    /// <summary>
    /// Builder for the start scene, run by EngineLoop each time that scene loads: a GameManager
    /// whose online scene is game selection and offline scene the start menu, a disabled
    /// single-player manager, and the Lobby with every state event tied to a panel. Only the Start
    /// panel and the mute canvas begin active.
    /// </summary>
    static void BuildStartMenu()
    {
        var gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.onlineScene = Scenes.GameSelection;
        gm.offlineScene = Scenes.Start;
        new GameObject("GameManagerSinglePlayer").AddComponent<GameManagerSinglePlayer>().enabled = false;
        Lobby l = lobby = new GameObject("Lobby").AddComponent<Lobby>();
        Panel(l.startStateShow, l.startStateHide, "Start", true);
        Panel(l.avatarNameStateShow, l.avatarNameStateHide, "Name");
        Panel(l.avatarCustomizationStateShow, l.avatarCustomizationStateHide, "Custom");
        Panel(l.gameModeMenuStateShow, l.gameModeMenuStateHide, "Modes");
        Panel(l.multiplayerMenuStateShow, l.multiplayerMenuStateHide, "Multi");
        Panel(l.checkingInternetPopupGroupShow, l.checkingInternetPopupGroupHide, "Checking");
        l.noInternetPopupWindow = Panel(l.checkingInternetUnavailablePopupShow, l.checkingInternetPopupGroupHide, "Offline");
        l.updateAppPopup = Panel(l.outDatedAppPopupShow, l.outDatedAppPopupHide, "Update");
        (l.quitGamePopup, l.notUniqueObject, l.serverListLoaderUI, l.createGameLoaderUI) = (Go("Quit"), Go("NotUnique"), Go("ListLoader"), Go("CreateLoader"));
        (l.quickplayPopup, l.muteCanvas) = (Go("Quickplay"), Go("Mute", true));
        l.serverListContent = new GameObject("ServerList").AddComponent<RectTransform>();
        l.createMatchButtonInactive = Ui<Button>("CreateInactive");
        // Play calls the Lobby's OnClickedPlayButton by name: with no saved name it opens the Name
        // panel, while SignIn presets a name first and so goes past it.
        Ui<Button>("Play", l, "OnClickedPlayButton");

        nameField = Ui<InputField>("NameInput");
        var entry = nameField.gameObject.AddComponent<NameInputField>();
        entry.inputField = nameField;
        entry.instructionTransform = new GameObject("Instruction").transform;
        // A name the NameInputField accepts raises OnValidName, which opens avatar customization.
        entry.OnValidName.AddPersistentListener(l, "ShowAvatarCustomizationState");

        // Each edit of the group name runs the Lobby's availability check; a name already under
        // gamegroups shows NotUnique and hides Create.
        groupField = Ui<InputField>("GroupName", l, "CheckGameGroupAvailability");
        l.createMatchButton = Ui<Button>("Create");
        var group = l.createMatchButton.gameObject.AddComponent<StartGroupButton>();
        (group.lobby, group.inputField) = (l, groupField);
        // Create goes through the StartGroupButton, which holds both the Lobby and the group
        // field.
        l.createMatchButton.onClick.AddPersistentListener(group, "CreateMatch");
        search = new GameObject("SearchGroup").AddComponent<SearchGroupField>();
        search.lobby = l;
        // The search field's edits go to SearchGroupField.UpdateSearchString, which decides what
        // the server list shows.
        search.inputField = searchField = Ui<InputField>("Search", search, "UpdateSearchString");
    }

    /// <summary>
    /// Builder for the game selection scene with only what the networked path here needs: a circle
    /// timer, and the GameSelectionUI on an object left inactive, with Android back bound to its
    /// OnBackButton.
    /// </summary>
    static void BuildGameSelection()
    {
        var timer = new GameObject("CircleTimer").AddComponent<CircleTimer>();
        timer.circle = new GameObject("Circle").AddComponent<Image>();
        timer.countdownUI = new GameObject("Countdown").AddComponent<Text>();
        timer.circleGameObject = timer.circle.gameObject;
        var ui = Go("GameSelectionUI").AddComponent<GameSelectionUI>();
        new GameObject("Back").AddComponent<AndroidBackButton>()._onEscapeClicked.AddPersistentListener(ui, "OnBackButton");
    }

    /// <summary>
    /// Shared setup for every test. A separate persistent data folder per run keeps saved names and
    /// prefs from carrying over. dbVersion, when given, is written to version/google before the
    /// start scene loads and decides the version check: with the app at 1.0, a stored 1.0 opens the
    /// multiplayer menu and 1.1 shows Update.
    /// </summary>
    static void Launch(string dbVersion = null)
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Directory.CreateTempSubdirectory("lobby").FullName;
        Application.version = "1.0";
        HttpClient.DefaultProxy = Proxy;
        // The three networked prefabs need a NetworkIdentity; only Player also gets its component.
        foreach (string name in new[] { "Player", "Avatar", "AvatarFace" }) EngineLoop.NewPrefab(name).AddComponent<NetworkIdentity>();
        ((GameObject)Resources.Load("Player")).AddComponent<Player>();
        // Template for each listed match: a button with a Text child, which Listed() reads back.
        Button listed = Ui<Button>("MatchListButton");
        new GameObject("Label").AddComponent<Text>().transform.SetParent(listed.transform);
        EngineLoop.RegisterResource("MatchListButton", listed.gameObject);
        if (dbVersion != null) Db.Child("version/google").SetValueAsync(dbVersion);
        EngineLoop.RegisterScene(Scenes.Start, BuildStartMenu);
        EngineLoop.RegisterScene(Scenes.GameSelection, BuildGameSelection);
        EngineLoop.StartScene(Scenes.Start);
        // Three frames let the scene load and its components start before a test acts.
        EngineLoop.Step(3);
    }

    /// <summary>
    /// Root of the default Firebase database, which tests write to directly to set up state.
    /// </summary>
    static DatabaseReference Db => FirebaseDatabase.DefaultInstance.RootReference;
    static string Scene => SceneManager.GetActiveScene().name;
    static bool On(string name) => GameObject.Find(name) != null;
    /// <summary>
    /// Labels of the matches currently listed, from the Text children of the server list content,
    /// one per match button.
    /// </summary>
    static string[] Listed() => lobby.serverListContent.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();

    /// <summary>
    /// With a name already saved, Play skips the Name panel and sign-in completes within the five
    /// frames.
    /// </summary>
    static void SignIn()
    {
        PlayerMemory.PlayerName = "Mia";
        PointerEvents.Click(GameObject.Find("Play"));
        EngineLoop.Step(5);
    }

    // The internet check runs on a thread in real time: frames are stepped with short sleeps.
    static bool WaitForPopup()
    {
        // Up to 400 steps with 25 ms sleeps, about ten seconds of real time, until one of the
        // three outcome panels shows.
        for (int i = 0; i < 400 && !(On("Multi") || On("Update") || On("Offline")); i++)
        {
            EngineLoop.Step();
            Thread.Sleep(25);
        }
        // False means the check neither passed nor failed within that time.
        return On("Multi") || On("Update") || On("Offline");
    }

    // An empty name is refused and the field keeps focus; a name is saved and signed in.
    [Fact]
    public void PlayAsksForANameThatIsSavedAndSignedIn()
    {
        Launch();
        PointerEvents.Click(GameObject.Find("Play"));
        Assert.True(On("Name"));
        Assert.False(On("Start"));

        // Focusing first lets the test check that submitting an empty name leaves the field
        // focused.
        PointerEvents.Click(nameField.gameObject);
        PointerEvents.Submit(nameField.gameObject);
        EngineLoop.Run(0.5f);
        Assert.True(nameField.isFocused);
        // An empty name must not count as a created avatar.
        Assert.False(PlayerMemory.PlayerHasCreatedAvatar());

        nameField.TypeText("Mia");
        PointerEvents.Submit(nameField.gameObject);
        EngineLoop.Step(5);
        Assert.True(On("Custom"));
        Assert.Equal("Mia", PlayerMemory.PlayerName);
        Assert.NotNull(FirebaseAuth.DefaultInstance.CurrentUser);
        // The name is also stored under the signed-in user's id, which FirebaseConnection keeps in
        // PlayerPrefs.
        Assert.Equal("Mia", FirebaseDatabase.PeekValue("users/" + PlayerPrefs.GetString(FirebaseConnection.USER_ID_KEY) + "/name"));
        Assert.Empty(EngineLoop.Errors);
    }

    // Offline popup; back in the app the check is retried and passes; the version opens the menu or asks to update.
    [Fact]
    public void MultiplayerNeedsTheInternetAndTheLatestVersion()
    {
        // Stored version 1.0 matches the app, so only the missing internet stops this first check,
        // and no matchmaker is made.
        Launch("1.0");
        SignIn();
        lobby.CheckInternetConnection();
        Assert.True(WaitForPopup());
        Assert.True(On("Offline"));
        Assert.Null(GameManager.instance.matchMaker);

        // Binds the very port the proxy points at, so every request through the proxy now gets
        // this stub's 200 response with the body ok.
        var server = new TcpListener(IPAddress.Loopback, Port);
        server.Start();
        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
        // A background thread, so a blocked accept cannot keep the test process alive.
        new Thread(() =>
        {
            try
            {
                // Serves one connection at a time until Stop makes AcceptTcpClient throw a
                // SocketException, which ends the loop and the thread.
                while (true)
                    using (TcpClient c = server.AcceptTcpClient())
                    {
                        var request = new StreamReader(c.GetStream());
                        // Reads header lines up to the blank line that ends them; any request body
                        // is not read.
                        while (!string.IsNullOrEmpty(request.ReadLine())) { }
                        c.GetStream().Write(answer);
                    }
            }
            catch (SocketException) { }
        }) { IsBackground = true }.Start();
        try
        {
            // Regaining focus makes the Lobby run the check again, this time answered by the stub.
            Application.SendFocus(true);
            Assert.True(WaitForPopup());
            Assert.True(On("Multi"));
            Assert.False(On("Checking"));
            Assert.NotNull(GameManager.instance.matchMaker);

            // A relaunch with 1.1 stored against the app's 1.0 must end on Update while the stub
            // still answers.
            Launch("1.1");
            SignIn();
            lobby.CheckInternetConnection();
            Assert.True(WaitForPopup());
            Assert.True(On("Update"));
        }
        finally { server.Stop(); }
        Assert.Empty(EngineLoop.Errors);
    }

    // The Lobby's own rule: one matchmaker request at a time, released by its answer or after 10 s.
    [Fact]
    public void MatchmakerRequestsGoOneAtATimeAndTimeOutAfterTenSeconds()
    {
        // Destroying the matchmaker right after CreateMatch means the request slot is released
        // only by the timeout.
        Launch();
        lobby.CreateMatch("First");
        UnityEngine.Object.DestroyImmediate(GameManager.instance.matchMaker);
        lobby.ListMatches("");
        // At 9.8 s the slot is still held and the create loader shown; by 10.2 s the 10 s timeout
        // has released it and hidden the loader.
        EngineLoop.Run(9.8f);
        Assert.True(lobby.HasActiveRequest);
        Assert.True(lobby.createGameLoaderUI.activeSelf);
        EngineLoop.Run(0.4f);
        Assert.False(lobby.HasActiveRequest);
        Assert.False(lobby.createGameLoaderUI.activeSelf);

        // A fresh ListMatches now gets the slot, releases it within two frames and lists the match
        // made by the first request.
        lobby.ListMatches("");
        EngineLoop.Step(2);
        Assert.False(lobby.HasActiveRequest);
        Assert.Equal(new[] { "First" }, Listed());
        Assert.Empty(EngineLoop.Errors);
    }

    // Creating a group, then leaving as the host, which frees the group's name.
    [Fact]
    public void CreatingAGroupChecksItsNameThenHostsItsMatch()
    {
        Launch();
        SignIn();
        // Marks the name Taken as used before it is typed.
        Db.Child("gamegroups/Taken").SetValueAsync(true);
        groupField.TypeText("Taken");
        EngineLoop.Step(3);
        Assert.True(On("NotUnique"));
        Assert.False(On("Create"));

        groupField.text = "";
        groupField.TypeText("Zoo");
        EngineLoop.Step(3);
        Assert.False(On("NotUnique"));
        PointerEvents.Click(GameObject.Find("Create"));
        // Hosting finishes over several frames; up to one simulated second is allowed.
        Assert.True(EngineLoop.RunUntil(() => NetworkServer.active, 1f));
        // Hosting claims the group name under gamegroups and advertises a public match of six
        // named after it.
        Assert.Equal(true, FirebaseDatabase.PeekValue("gamegroups/Zoo"));
        MatchInfoSnapshot match = Assert.Single(NetworkMatch.allMatches);
        Assert.Equal(("Zoo", 6, false), (match.name, match.maxSize, match.isPrivate));

        // Pausing as host ends the match: it leaves the match list, the server stops, and the
        // start scene reloads on the game mode menu.
        Application.SendPause(true);
        EngineLoop.Step(3);
        Assert.Empty(NetworkMatch.allMatches);
        Assert.False(NetworkServer.active);
        Assert.Equal(Scenes.Start, Scene);
        Assert.True(On("Modes"));

        // groupField now refers to the reloaded scene's field, set again by BuildStartMenu; Zoo
        // passing the check shows leaving freed the name.
        groupField.TypeText("Zoo");
        EngineLoop.Step(3);
        Assert.False(On("NotUnique"));
        PointerEvents.Click(GameObject.Find("Create"));
        Assert.True(EngineLoop.RunUntil(() => NetworkServer.active, 1f));
        Assert.Empty(EngineLoop.Errors);
    }

    // "@" names are listed only on an exact search; a closed match fails to join; a join, then leaving as a client.
    [Fact]
    public void FindingAGroupListsItThenJoinsItsMatch()
    {
        Launch();
        SignIn();
        // Remote matches are added under the game's own domain version.
        int domain = AnimalFunParkVersion.DomainVersion;
        NetworkID closing = NetworkMatch.AddRemoteMatch("Party", 6, "", domain);
        NetworkMatch.AddRemoteMatch("@Secret", 6, "", domain);
        // With an empty search, the name starting with @ stays hidden, so only Party is listed;
        // typing @Secret exactly lists it alone.
        search.StartTrySearchMatches();
        EngineLoop.Step(2);
        Assert.Equal(new[] { "Party" }, Listed());
        searchField.TypeText("@Secret");
        EngineLoop.Step(2);
        Assert.Equal(new[] { "@Secret" }, Listed());

        searchField.text = "Party";
        EngineLoop.Step(2);
        // Party is removed after being listed, so clicking its button tries a match that no longer
        // exists: the game stays offline and the list loader is not left showing.
        NetworkMatch.RemoveRemoteMatch(closing);
        PointerEvents.Click(GameObject.Find("Party"));
        EngineLoop.Step(3);
        Assert.False(GameManager.IsNetworkedGame());
        Assert.False(lobby.serverListLoaderUI.activeSelf);

        // A new Party with a new network id; the four simulated seconds give the list time to show
        // it before the click.
        NetworkID party = NetworkMatch.AddRemoteMatch("Party", 6, "", domain);
        // Built after the join is set up; once connected its indicator must take readyColor.
        var info = new GameObject("NetworkInfo").AddComponent<NetworkInfo>();
        info.readyIndicator = info.gameObject.AddComponent<Image>();
        info.readyColor = Color.green;
        EngineLoop.Run(4f);
        PointerEvents.Click(GameObject.Find("Party"));
        EngineLoop.Step(5);
        Assert.Equal(Scenes.GameSelection, Scene);
        Assert.True(LocalPlayer.PlayerInstance.isLocalPlayer);
        Assert.Equal(Color.green, info.readyIndicator.color);
        // The join adds this client to the match's existing player, making two; disconnecting
        // brings it back to one.
        Assert.Equal(2, NetworkMatch.allMatches.Single(x => x.networkId == party).currentSize);

        LocalPlayer.PlayerInstance.Disconnect();
        EngineLoop.Step(3);
        Assert.Equal(Scenes.Start, Scene);
        Assert.False(GameManager.IsNetworkedGame());
        Assert.Equal(1, NetworkMatch.allMatches.Single(x => x.networkId == party).currentSize);
        Assert.Empty(EngineLoop.Errors);
    }

    // Quickplay queues (and leaves the queue), joins the match found for it, or claims two waiting players and hosts.
    [Fact]
    public void QuickplayQueuesJoinsTheMatchFoundOrHostsTheClaimedPlayers()
    {
        Launch();
        SignIn();
        // This player's queue entry, keyed by the user id saved at sign-in.
        string me = "quickplay/" + PlayerPrefs.GetString(FirebaseConnection.USER_ID_KEY);
        lobby.StartQuickplay();
        // Queueing writes the entry with claimed false; stopping deletes it.
        EngineLoop.Step(6);
        Assert.Equal(false, FirebaseDatabase.PeekValue(me + "/claimed"));
        lobby.StopQuickPlay();
        EngineLoop.Step(3);
        Assert.Null(FirebaseDatabase.PeekValue(me));

        lobby.StartQuickplay();
        EngineLoop.Step(6);
        // A private quickplay match of three, not advertised, with two players already in; writing
        // its id into the entry hands it to this player.
        NetworkID found = NetworkMatch.AddRemoteMatch("quickplay", 3, "quickplay", AnimalFunParkVersion.DomainVersion, advertise: false, playersInMatch: 2);
        Db.Child(me + "/netid").SetValueAsync((long)found);
        // The player joins, reaches game selection, and the queue entry is removed.
        EngineLoop.Step(8);
        Assert.Equal(Scenes.GameSelection, Scene);
        Assert.True(GameManager.IsNetworkedGame());
        Assert.Null(FirebaseDatabase.PeekValue(me));
        LocalPlayer.PlayerInstance.Disconnect();
        EngineLoop.Step(3);
        Assert.Equal(Scenes.Start, Scene);

        // Two matches found in turn are lost before their scene comes: each loss tries one rejoin.
        var rejoins = new List<string>();
        // Debug.Output is wrapped to count rejoin log lines while passing every line through, then
        // restored.
        Action<string> output = Debug.Output;
        Debug.Output = line => { if (line.StartsWith("Attempting rejoin")) rejoins.Add(line); output(line); };
        lobby.StartQuickplay();
        EngineLoop.Step(6);
        for (int i = 0; i < 2; i++)
        {
            // Each match is hosted from the start scene and removed after eight frames; over the
            // two losses exactly two rejoin attempts must be logged.
            NetworkID lost = NetworkMatch.AddRemoteMatch("quickplay", 3, "quickplay", AnimalFunParkVersion.DomainVersion, advertise: false, playersInMatch: 2, hostScene: Scenes.Start);
            Db.Child(me + "/netid").SetValueAsync((long)lost);
            EngineLoop.Step(8);
            NetworkMatch.RemoveRemoteMatch(lost);
            EngineLoop.Run(1f);
        }
        Debug.Output = output;
        Assert.Equal(2, rejoins.Count);
        lobby.StopQuickPlay();
        EngineLoop.Step(3);

        // Two other players are waiting unclaimed with no match id, so starting quickplay now
        // makes this player host for them.
        foreach (string other in new[] { "a", "b" })
            Db.Child("quickplay/" + other).SetValueAsync(new Dictionary<string, object> { { "claimed", false }, { "netid", 0L } });
        lobby.StartQuickplay();
        Assert.True(EngineLoop.RunUntil(() => NetworkServer.active, 1f));
        // Only the earlier found match and the hosted one remain, so the hosted one is whichever
        // id differs.
        MatchInfoSnapshot hosted = NetworkMatch.allMatches.Single(x => x.networkId != found);
        // Quickplay hosts a private match of three.
        Assert.Equal((3, true), (hosted.maxSize, hosted.isPrivate));
        Application.SendPause(true);
        EngineLoop.Step(3);
        Assert.DoesNotContain(NetworkMatch.allMatches, x => x.networkId == hosted.networkId);
        // After the host pauses, a is still marked claimed and b still holds the hosted match's
        // id.
        Assert.Equal(true, FirebaseDatabase.PeekValue("quickplay/a/claimed"));
        Assert.Equal((long)hosted.networkId, FirebaseDatabase.PeekValue("quickplay/b/netid"));
        Assert.Empty(EngineLoop.Errors);
    }

    // Android back reaches the top handler; the Lobby steps back or asks to quit; single player's back returns to the menu.
    [Fact]
    public void BackButtonsStepBackAndQuitQuits()
    {
        Launch();
        // Escape on the start menu with no popup open shows the quit popup.
        Input.SetKeyDown(KeyCode.Escape);
        EngineLoop.Step();
        Assert.True(On("Quit"));

        GameObject popup = Go("Popup");
        // While this popup is active it takes the back press and hides itself, so the quit popup
        // stays hidden.
        popup.AddComponent<ReactToAndroidBackButton>().androidBackEvent.AddPersistentListener(popup, "SetActive", false);
        popup.SetActive(true);
        lobby.quitGamePopup.SetActive(false);
        Input.SetKeyDown(KeyCode.Escape);
        EngineLoop.Step();
        Assert.False(popup.activeSelf);
        Assert.False(On("Quit"));

        SignIn();
        // From the game mode menu, back returns to the start panel.
        Input.SetKeyDown(KeyCode.Escape);
        EngineLoop.Step();
        Assert.True(On("Start"));
        Assert.False(On("Modes"));

        SceneManager.LoadScene(Scenes.GameSelection);
        EngineLoop.Step(2);
        var single = new GameObject("PlayerSinglePlayer").AddComponent<PlayerSinglePlayer>();
        // Kept across scene loads, so its absence afterwards shows the back handling destroyed it
        // rather than the scene change.
        UnityEngine.Object.DontDestroyOnLoad(single.gameObject);
        GameManagerSinglePlayer.instance.player = single;
        // In game selection with a single-player game, back reloads the start menu on the game
        // mode menu and disables the single-player manager.
        Input.SetKeyDown(KeyCode.Escape);
        EngineLoop.Step(2);
        Assert.Equal(Scenes.Start, Scene);
        Assert.True(On("Modes"));
        Assert.False(GameManagerSinglePlayer.instance.enabled);
        Assert.Null(UnityEngine.Object.FindObjectOfType<PlayerSinglePlayer>());

        lobby.QuitGame();
        // HasQuit records the quit request.
        Assert.True(Application.HasQuit);
        Assert.Empty(EngineLoop.Errors);
    }

    // The mute switch stays shown when enabled on the start screen and hides itself on the game mode menu.
    [Fact]
    public void TheMuteSwitchHidesOnlyOnTheGameModeMenu()
    {
        Launch();
        GameObject mute = Go("MuteSwitch");
        mute.AddComponent<HideMuteSwitchInLobby>().lobby = lobby;
        mute.SetActive(true);
        EngineLoop.Step();
        // Enabled on the start screen, the switch stays active.
        Assert.True(mute.activeSelf);

        lobby.ShowGameModeMenuState();
        // Turning it off and on runs its enable handling again, which now sees the game mode menu
        // and hides it at once.
        mute.SetActive(false);
        mute.SetActive(true);
        Assert.False(mute.activeSelf);
        Assert.Empty(EngineLoop.Errors);
    }
}
