using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class GamePackTests
{
    // The cross-promo service on this machine, reached through the default web proxy.
    static readonly TcpListener Service = Listen();
    static readonly List<string> Asked = new List<string>();
    static Func<string, (string, string, byte[])> answer;
    int unlocked, closed;
    GameObject window, button;
    MiniGameWagonWindow[] games;

    static TcpListener Listen()
    {
        // Port 0 lets the operating system choose a free port; Launch reads the real one from
        // LocalEndpoint.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        // The background task serves one client at a time and disposes each connection. An
        // exception from one connection is caught, so the loop keeps accepting.
        Task.Run(() => { while (true) using (TcpClient c = l.AcceptTcpClient()) try { Serve(c.GetStream()); } catch (Exception) { } });
        return l;
    }

    static void Serve(NetworkStream s)
    {
        var reader = new StreamReader(s);
        // Only the request target (the second token of the request line) is used, and the headers
        // are read up to the blank line. Through a proxy the target is the full URL, which the
        // tests match with EndsWith.
        string url = reader.ReadLine().Split(' ')[1];
        while (reader.ReadLine() is string h && h != "") { }
        var (status, headers, body) = answer(url);
        // Any extra headers from answer must end in "\r\n", as the 303 Location header does.
        // Content-Length and Connection: close are always appended.
        s.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\n" + headers + "Content-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
        s.Write(body);
        // The URL is recorded only after the body has been written, so AskedCount counts answered
        // requests.
        lock (Asked) Asked.Add(url);
    }

    /// <summary>
    /// Locked, because the listener's task adds to the list from another thread.
    /// </summary>
    static int AskedCount { get { lock (Asked) return Asked.Count; } }

    static T Add<T>(GameObject parent, string name) where T : Component { return MiniGameFrame.Child(parent, name).AddComponent<T>(); }
    static Button Btn(GameObject parent, string name) { return Add<Button>(parent, name); }
    /// <summary>
    /// One frame is stepped after the click, so the handlers' effects are visible to the next line.
    /// </summary>
    static void Tap(string name) { PointerEvents.Click(GameObject.Find(name)); EngineLoop.Step(); }

    // Also registers the parental gate popup (year typed on the keyboard, or on the keypad where one is used).
    static void Launch()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "pack-" + Guid.NewGuid().ToString("N"));
        PlayerMemory.PlayerName = "Ada";
        // The listener's port is fixed for the whole process, so each launch points the proxy at
        // it again and clears the record of requests.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)Service.LocalEndpoint).Port);
        lock (Asked) Asked.Clear();
        GameObject p = EngineLoop.NewPrefab("ParentalGatePopup");
        var popup = p.AddComponent<ParentalGatePopup>();
        popup.windowAnimator = p.AddComponent<Animator>();
        // The fail delay is 1 second; the failing-gate test runs 1.5 seconds to get past it.
        popup.delayForFailAnimation = 1f;
        KeyboardText year = popup.yearOfBirthText = Add<KeyboardText>(p, "Year");
        year.windowPositionTransform = p.AddComponent<RectTransform>();
        var click = new EventTrigger.Entry();
        // Clicking the year field calls TypeNumberInput(true), and finishing the input calls the
        // popup's OnInputCompleted.
        click.callback.AddPersistentListener(year, "TypeNumberInput", true);
        year.GetComponent<EventTrigger>().triggers.Add(click);
        year._onInputCompleted.AddPersistentListener(popup, "OnInputCompleted");
        (popup.okButton = Btn(p, "OK")).onClick.AddPersistentListener(popup, "OnOkButton");
        Btn(p, "Close").onClick.AddPersistentListener(popup, "OnClosePopup");
        GameObject k = EngineLoop.NewPrefab("Keypad");
        var keypad = k.AddComponent<Keypad>();
        keypad.audioSource = k.AddComponent<AudioSource>();
        // Keys 0 to 9 each pass their own digit to NumberButtonPressed, which is how the
        // adult-year test taps a year digit by digit.
        for (int i = 0; i < 10; i++) Btn(k, "Key" + i).onClick.AddPersistentListener(keypad, "NumberButtonPressed", i);
        Btn(k, "KeyOK").onClick.AddPersistentListener(keypad, "OkPressed");
    }

    ParentalGate Gate()
    {
        // Each gate counts its unlocked and closed events into this test's counters.
        var gate = new GameObject("Gate").AddComponent<ParentalGate>();
        gate._onUnlockedGate.AddListener(() => unlocked++);
        gate._onClosedGate.AddListener(() => closed++);
        return gate;
    }

    static void TypeYear(string year)
    {
        Tap("Year");
        // The string is fed as keyboard input and consumed in the next frame.
        Input.SetInputString(year);
        EngineLoop.Step();
    }

    // The start menu: store initializer, the gated buy-window button, the player's pack wagon, the buy window with the pack's games.
    PackageWagon StartMenu()
    {
        Launch();
        new GameObject("IAPManagerInitializer").AddComponent<IAPManagerInitializer>();
        // The buy window starts inactive; only the gate's unlocked event activates it.
        window = MiniGameFrame.Child(null, "BuyWindow", false);
        GameObject p = MiniGameFrame.Child(MiniGameFrame.Child(window, "Panel"), "Popup");
        var popup = p.AddComponent<IAPPopup>();
        popup.packageToBuy = IAPPackage.Package1;
        popup.noStoreConnectionPopup = MiniGameFrame.Child(p, "NoStoreConnection", false);
        popup.buyButton = Btn(p, "Buy").gameObject.AddComponent<BuyGamePackButton>();
        Add<Text>(popup.buyButton.gameObject, "Label");
        popup.buyButton.restoreButton = Btn(p, "Restore");
        GameObject wagon = MiniGameFrame.Child(p, "Package1");
        wagon.AddComponent<MiniGameWagon>().gamePack = IAPPackage.Package1;
        // One window per game in the package, each with a button and a locked graphic. The
        // purchase test expects 5.
        games = MiniGameData.Instance.GetAllMiniGamesInPackage(IAPPackage.Package1).Select(e =>
        {
            GameObject g = MiniGameFrame.Child(wagon, e.sceneName);
            Btn(g, "Button");
            var w = g.AddComponent<MiniGameWagonWindow>();
            w.lockedGraphics = MiniGameFrame.Child(g, "Locked");
            return w;
        }).ToArray();
        GameObject open = MiniGameFrame.Child(null, "OpenBuyWindow", false);
        open.AddComponent<OpenBuyWindowButton>();
        ParentalGate gate = Gate();
        // The open button does not open the window itself: its click asks for age verification,
        // and only an unlocked gate runs SetActive(true) on the window.
        open.AddComponent<Button>().onClick.AddPersistentListener(gate, "DoAgeVerification");
        gate._onUnlockedGate.AddPersistentListener(window, "SetActive", true);
        open.SetActive(true);
        GameObject own = MiniGameFrame.Child(null, "MyWagon", false);
        MiniGameFrame.Child(own, "Pack");
        var packWagon = own.AddComponent<PackageWagon>();
        packWagon.gamePackage = IAPPackage.Package1;
        own.SetActive(true);
        return packWagon;
    }

    /// <summary>
    /// The first Text in the window is the buy button's label. Locked is true only while every game
    /// still shows its locked graphic.
    /// </summary>
    string Label => window.GetComponentInChildren<Text>().text;
    bool Locked => games.All(g => g.lockedGraphics.activeSelf);

    // The gate opens the buy window with the price; the store answers unpaid (all stays locked) until a test approves.
    [Fact]
    public void BuyingThePackBehindTheGateFailsUnpaidAndUnlocksOnlyWhenApproved()
    {
        PackageWagon mine = StartMenu();
        // Two frames let the store initialize. Then the gate is passed with a typed year and
        // Return.
        EngineLoop.Step(2);
        Tap("OpenBuyWindow");
        TypeYear("1980");
        Input.SetKeyDown(KeyCode.Return);
        EngineLoop.Step(2);
        Assert.True(window.activeSelf);
        Assert.Equal(UnityPurchasing.StandInPriceString, Label);
        Assert.Equal(5, games.Length);

        // The first purchase is started with Package1's product id but not approved. So the window
        // closes, nothing is owned, the games stay locked and the open button remains.
        Tap("Buy");
        EngineLoop.Step(2);
        Assert.Equal(new[] { IAPManager.Instance.GetProductId(IAPPackage.Package1) }, UnityPurchasing.InitiatedPurchases);
        Assert.False(window.activeSelf || PlayerMemory.HasIAPPackage(IAPPackage.Package1) || mine.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(Locked && GameObject.Find("OpenBuyWindow") != null);

        Tap("OpenBuyWindow");
        Assert.True(window.activeSelf);
        // After approval the pack is owned and saved, its wagon child shows, the games unlock, the
        // window closes and the open button is destroyed.
        UnityPurchasing.ApproveNextPurchase();
        Tap("Buy");
        EngineLoop.Step(2);
        Assert.True(PlayerMemory.HasIAPPackage(IAPPackage.Package1) && mine.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(Locked || window.activeSelf);
        Assert.Null(GameObject.Find("OpenBuyWindow"));
        Assert.Equal(IAPPackage.Package1, WonderIO.LoadObject<PlayerMemoryData>("PlayerMemoryData").ownedPackages);
        Assert.Empty(EngineLoop.Errors);
    }

    // In multiplayer: the host's player is told of the bought pack.
    [Fact]
    public void APackBoughtInAMultiplayerGameIsToldToTheServer()
    {
        StartMenu();
        // The three network prefabs each get a NetworkIdentity. The Player and Avatar components
        // are added to the loaded prefabs, so spawned copies carry them.
        foreach (string name in new[] { "Player", "Avatar", "AvatarFace" }) EngineLoop.NewPrefab(name).AddComponent<NetworkIdentity>();
        ((GameObject)Resources.Load("Player")).AddComponent<Player>();
        var a = ((GameObject)Resources.Load("Avatar")).AddComponent<Avatar>();
        a.avatarNameUITransform = Add<RectTransform>(a.gameObject, "NameUI");
        a.playerNameText = Add<Text>(a.gameObject, "Name");
        a.playerLevelText = Add<Text>(a.gameObject, "Level");
        GameObject rig = MiniGameFrame.Child(a.gameObject, "Rig");
        rig.AddComponent<AvatarMapper>().avatarShaderBuddy = rig.AddComponent<AvatarShaderBuddyRecolorRGB>();
        rig.AddComponent<AvatarAnimator>();
        // GameSelection is the online scene the host moves to, so it is registered with its circle
        // menu, selection UI and timer.
        EngineLoop.RegisterScene(Scenes.GameSelection, () =>
        {
            GameObject menu = MiniGameFrame.Child(null, "CircleMenu", false);
            Transform content = menu.AddComponent<CircleMenu>().content = MiniGameFrame.Child(menu, "Content").transform;
            MiniGameFrame.Child(MiniGameFrame.Child(content.gameObject, "Slot"), "Holder");
            menu.SetActive(true);
            var ui = new GameObject("GameSelectionUI").AddComponent<GameSelectionUI>();
            ui.youSelectingGame = ui.someoneElseSelectingGame = ui.gamesOverlay = MiniGameFrame.Child(ui.gameObject, "Selecting");
            ui.enabled = false;
            var timer = new GameObject("CircleTimer").AddComponent<CircleTimer>();
            timer.circle = (timer.circleGameObject = MiniGameFrame.Child(timer.gameObject, "Circle")).AddComponent<Image>();
            timer.countdownUI = Add<Text>(timer.gameObject, "Countdown");
        });
        var gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.onlineScene = Scenes.GameSelection;
        gm.offlineScene = Scenes.Start;
        EngineLoop.Step();
        // After starting the host and 5 frames, the local player exists and does not yet have the
        // pack.
        gm.StartHost();
        EngineLoop.Step(5);
        Assert.False(LocalPlayer.PlayerInstance.HasIAPPackage(IAPPackage.Package1));

        UnityPurchasing.ApproveNextPurchase();
        // An approved purchase made while hosting reaches the local player's own record after 2
        // frames.
        IAPManager.Instance.Purchase(IAPPackage.Package1);
        EngineLoop.Step(2);
        Assert.True(LocalPlayer.PlayerInstance.HasIAPPackage(IAPPackage.Package1));
        Assert.Empty(EngineLoop.Errors);
    }

    // Before the store answers, restore shows the no-connection popup; after, it does as IAPManager decides (nothing).
    [Fact]
    public void RestoreShowsNoConnectionBeforeTheStoreAndOtherwiseRestoresNothing()
    {
        StartMenu();
        // The window is opened directly, without the gate. Before the store has initialized, the
        // label reads "Unlock" and Restore shows the no-connection popup.
        window.SetActive(true);
        Assert.Equal("Unlock", Label);
        Tap("Restore");
        GameObject noStore = window.GetComponentInChildren<IAPPopup>().noStoreConnectionPopup;
        Assert.True(noStore.activeSelf);
        noStore.SetActive(false);

        // Two frames later the label shows the price. Restore then leaves the window open, the
        // games locked and the pack not owned.
        EngineLoop.Step(2);
        Assert.Equal(UnityPurchasing.StandInPriceString, Label);
        Tap("Restore");
        EngineLoop.Step(3);
        Assert.True(window.activeSelf && Locked);
        Assert.False(noStore.activeSelf || PlayerMemory.HasIAPPackage(IAPPackage.Package1));
        Assert.Empty(EngineLoop.Errors);
    }

    // An adult's year on the keypad unlocks the gate (and every gate after); popup and keypad are gone.
    [Fact]
    public void AnAdultsYearOnTheKeypadUnlocksTheGate()
    {
        Launch();
        Gate().DoAgeVerification();
        EngineLoop.Step();
        // The OK button starts hidden.
        Assert.False(UnityEngine.Object.FindObjectOfType<ParentalGatePopup>().okButton.gameObject.activeSelf);
        KeyboardText year = UnityEngine.Object.FindObjectOfType<KeyboardText>();
        Tap("Year");
        // Stopping the typing routine and stepping one frame leaves no keypad on screen and the
        // window at its zero position.
        year.StopTypeRoutine();
        EngineLoop.Step();
        Assert.True(GameObject.Find("KeyOK") == null && year.windowPositionTransform.anchoredPosition == Vector2.zero);
        Tap("Year");
        // The second tap brings up the keypad. The year of a 30-year-old is entered one key per
        // digit, then OK.
        foreach (char c in (DateTime.Today.Year - 30).ToString()) Tap("Key" + c);
        Tap("KeyOK");
        EngineLoop.Step(2);
        Assert.Equal((1, 0), (unlocked, closed));
        Assert.Null(GameObject.Find("Year") ?? GameObject.Find("KeyOK"));
        // One unlock, no close, popup and keypad gone, and a single success event in analytics.
        Assert.Equal(true, Analytics.SentEvents.Single(e => e.Key == "UsedParentalGate").Value["success"]);

        // A later gate unlocks at once without showing the popup again.
        Gate().DoAgeVerification();
        EngineLoop.Step();
        Assert.Equal((2, 0), (unlocked, closed));
        Assert.Null(GameObject.Find("Year"));
        Assert.Empty(EngineLoop.Errors);
    }

    // A child's year (12), an empty entry (OK on the keypad) or closing the popup raise the closed event.
    [Theory]
    [InlineData(12)]
    [InlineData(-1)]
    [InlineData(0)]
    public void AChildsYearAnEmptyEntryOrClosingClosesTheGate(int age)
    {
        Launch();
        Gate().DoAgeVerification();
        EngineLoop.Step();
        Animator anim = UnityEngine.Object.FindObjectOfType<ParentalGatePopup>().windowAnimator;
        // Age 12 types that year; -1 and 0 type nothing. Age 0 closes the popup; the others press
        // OK.
        TypeYear(age > 0 ? (DateTime.Today.Year - age).ToString() : "");
        Tap(age == 0 ? "Close" : "KeyOK");
        // The Fail trigger is set only for an entry that was actually submitted.
        Assert.Equal(age != 0, anim.GetTriggerSet("Fail"));
        // The 1.5 seconds cover the 1-second fail delay; each case ends in exactly one close and
        // no popup.
        EngineLoop.Run(1.5f);
        Assert.Equal((0, 1), (unlocked, closed));
        Assert.Null(GameObject.Find("Year"));
        Assert.Empty(EngineLoop.Errors);
    }

    // Stored levels shown; sliders set the mixer in dB and are saved on close (back key); pages opened and reported.
    [Fact]
    public void SettingsShowStoredLevelsSetTheMixerSaveOnCloseAndOpenPages()
    {
        Launch();
        // Only the music level is stored, so sfx shows 1 and music shows 0.25 when the scene
        // starts.
        PlayerPrefs.SetFloat(SettingsWindow.musicLevelPPKey, 0.25f);
        string[] pages = { "Facebook", "Support", "PrivacyPolicy", "RateUs" };
        SettingsWindow w = null;
        EngineLoop.RegisterScene(Scenes.Start, () =>
        {
            GameObject go = MiniGameFrame.Child(null, "Settings", false);
            w = go.AddComponent<SettingsWindow>();
            w.masterMixer = new AudioMixer();
            w.sfxSlider = Add<Slider>(go, "Sfx");
            w.musicSlider = Add<Slider>(go, "Music");
            foreach (string page in pages) Btn(go, page).onClick.AddPersistentListener(w, "Open" + page + "Page");
            go.SetActive(true);
        });
        EngineLoop.StartScene(Scenes.Start);
        Assert.Equal((1f, 0.25f), (w.sfxSlider.value, w.musicSlider.value));

        w.sfxSlider.value = 0.5f;
        w.musicSlider.value = 0f;
        w.masterMixer.GetFloat("sfxLevel", out float sfx);
        w.masterMixer.GetFloat("musicLevel", out float music);
        // 0.5 maps to -6.02 dB, which matches 20·log10(0.5); 0 is clamped to -144 dB.
        Assert.Equal((-6.02f, -144f), ((float)Math.Round(sfx, 2), music));
        foreach (string page in pages) PointerEvents.Click(GameObject.Find(page));
        // Each of the four page buttons opens one URL, in button order, and reports its page name
        // to analytics.
        Assert.Equal(4, Application.OpenedUrls.Count);
        Assert.EndsWith("/support?app=partygame_party_game_Android&lang=English&scene=Start", Application.OpenedUrls[1]);
        Assert.Equal("https://play.google.com/store/apps/details?id=" + Application.identifier, Application.OpenedUrls[3]);
        Assert.Equal(pages, Analytics.SentEvents.Where(e => e.Key == "OpenedWebPageFromSettings").Select(e => (string)e.Value["Page"]));

        // The back key closes the window and only then saves both slider values to PlayerPrefs.
        Input.SetKeyDown(KeyCode.Escape);
        EngineLoop.Step();
        Assert.False(w.gameObject.activeSelf);
        Assert.Equal((0.5f, 0f), (PlayerPrefs.GetFloat(SettingsWindow.sfxLevelPPKey), PlayerPrefs.GetFloat(SettingsWindow.musicLevelPPKey)));
        Assert.Empty(EngineLoop.Errors);
    }

    // WWW answers in real time: frames are stepped with short sleeps.
    static bool Await(Func<bool> done)
    {
        // Up to 300 frames with 10 ms sleeps (about 3 seconds) wait for done. Then 20 more frames
        // always run, so follow-up work can finish before the result is read.
        for (int i = 0; i < 300 && !done(); i++) { EngineLoop.Step(); Thread.Sleep(10); }
        for (int i = 0; i < 20; i++) { EngineLoop.Step(); Thread.Sleep(10); }
        return done();
    }

    // The start menu's more-apps button (the lobby in its Start state), rebuilt as a return to the menu; waits for the answers.
    void Promo(int answers = 1)
    {
        // Each call destroys the previous CrossPromo root (the button's parent), so only one
        // exists at a time.
        if (button != null) UnityEngine.Object.Destroy(button.transform.parent.gameObject);
        int before = AskedCount;
        GameObject root = MiniGameFrame.Child(null, "CrossPromo", false);
        var promo = root.AddComponent<CrossPromo>();
        promo.lobby = MiniGameFrame.Child(null, "Lobby", false).AddComponent<Lobby>();
        button = promo.buttonObject = MiniGameFrame.Child(root, "MoreApps");
        button.AddComponent<Animator>();
        (promo.buttonGraphics = button.AddComponent<Image>()).sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        button.AddComponent<Button>().onClick.AddPersistentListener(promo, "GoToMoreAppsPage");
        // Activating the root starts the request. The wait is for `answers` new answered requests,
        // counted from before the activation.
        root.SetActive(true);
        Await(() => AskedCount >= before + answers);
    }

    bool Notified => button.GetComponent<Animator>().GetBool("NotificationActive");

    // A new campaign shows the button notifying until opened (in the browser, with the campaign); the same
    // campaign or none (empty ID) is not new; no campaign (204) shows it, an error answer or no connection don't.
    [Fact]
    public void ACampaignShowsTheButtonNotifiesUntilOpenedAndOpensTheMoreAppsPage()
    {
        Launch();
        // The body "spring" is the campaign ID; one request is made and the button shows and
        // notifies.
        answer = url => ("200 OK", "", Encoding.UTF8.GetBytes("spring"));
        Promo();
        Assert.EndsWith("/fbutton?app=partygame_party_game_android_English", Asked.Single());
        Assert.True(button.activeSelf && Notified);

        // Opening clears the notification, stores the campaign in PlayerPrefs and opens the in-app
        // browser with the campaign in its query.
        PointerEvents.Click(button);
        Assert.False(Notified);
        Assert.Equal("spring", PlayerPrefs.GetString("XP_Notification"));
        Assert.EndsWith("/?app=partygame_party_game_android_English&campaign=spring", InAppBrowser.OpenedURLs.Single());

        // The same campaign, and then an empty body, leave the button shown but not notifying.
        Promo();
        Assert.True(button.activeSelf && !Notified);
        answer = url => ("200 OK", "", new byte[0]);
        Promo();
        Assert.True(button.activeSelf && !Notified);

        answer = url => ("404 Not Found", "", new byte[0]);
        // An error answer hides the button.
        Promo();
        Assert.False(button.activeSelf);
        answer = url => ("204 No Content", "", new byte[0]);
        // With no reachability no request is made (Promo(0)) and the button stays hidden. Once
        // reachable, 204 shows it. That makes five requests in all.
        Application.internetReachability = NetworkReachability.NotReachable;
        Promo(0);
        Assert.False(button.activeSelf);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Promo();
        Assert.True(button.activeSelf);
        Assert.Equal(5, Asked.Count);
        Assert.Empty(EngineLoop.Errors);
    }

    // An override icon (303) is downloaded, cached (WonderIO) and shown; then shown from the cache; a new one is downloaded.
    [Fact]
    public void AnOverrideIconIsDownloadedCachedAndReplacedByANewOne()
    {
        Launch();
        string icon = "http://xp.crosspromo.example/icon2?v=1";
        // The lambda reads the local icon variable when called, so reassigning icon below changes
        // the Location header. An icon URL ending in "1" gets a 16-pixel-wide PNG, any other a
        // 32-pixel-wide one.
        answer = url => url.Contains("fbutton") ? ("303 See Other", "Location: " + icon + "\r\n", new byte[0])
            : ("200 OK", "", new Texture2D(url.EndsWith("1") ? 16 : 32, 16).EncodeToPNG());
        Func<int> shownWidth = () => button.GetComponent<Image>().overrideSprite.texture.width;

        // Two requests: the button and the icon. The 16-wide icon is shown and cached.
        Promo(2);
        Assert.True(Await(() => button.activeSelf));
        Assert.Equal(16, shownWidth());
        Assert.True(WonderIO.FileExists("OverrideButtonXP"));

        // Only the button is asked (3 requests in total), and the 16-wide icon comes from the
        // cache.
        Promo(1);
        Assert.True(Await(() => button.activeSelf));
        Assert.Equal((16, 3), (shownWidth(), AskedCount));

        icon = "http://xp.crosspromo.example/icon2?v=2";
        // A new icon URL triggers a fresh download, and the 32-wide image replaces the cached one.
        Promo(2);
        Assert.True(Await(() => button.activeSelf));
        Assert.Equal(32, shownWidth());
        Assert.Empty(EngineLoop.Errors);
    }
}
