/*
 * Drives the snake-wheel mini-game scene through whole rounds and checks betting and scoring.
 * NewLaunch gives each test a clean engine loop and its own save folder. Build assembles every
 * object the controller needs before it wakes. ToBetting, ToSpin and ToResult step frames until
 * the camera or the overlay shows the next phase. Bets are made by clicking or swiping chips from
 * the chip panel to the player's board, and Shown reads the outcome off the wheel so Pay can
 * predict what the score counter must reach.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static MiniGameFrame;

public class SnakeWheelTests
{
    const string Scene = "MiniGame_SnakeWheel";
    /// <summary>
    /// Slot order on both boards and slice order on the wheel; slot i and slice i carry the same
    /// symbol.
    /// </summary>
    static readonly string[] Symbols = { "A", "B", "C", "D", "E" };
    /// <summary>
    /// Order of the colour toggles, the board's colour indicators and each slice's light children,
    /// so an index into this array is also a child index in Shown.
    /// </summary>
    static readonly BetColor[] Colors = { BetColor.Green, BetColor.Yellow, BetColor.Red };

    static void NewLaunch()
    {
        EngineLoop.Reset();
        // A fresh folder per run keeps one test's saves out of the next.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "snake-" + Guid.NewGuid().ToString("N"));
        PlayerMemory.SetIAPPackageOwned(IAPPackage.Package1);
    }

    static GameObject Obj(string name, GameObject parent, params Type[] types)
    {
        // Every object gets a RectTransform first, so the RectTransform casts further down hold
        // for all of them.
        GameObject go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(types).ToArray());
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    static BettingBoard Board(string name, bool empty)
    {
        // The player's board above the chip panel, each a row of 1-unit slots whose image takes the drops.
        BettingBoard board = Obj(name, null).AddComponent<BettingBoard>();
        // The empty player board sits at y -5 and the chip panel at y -8; ToBetting waits for the
        // camera to go below y -6.2, between the two.
        board.transform.position = new Vector3(0, empty ? -5 : -8, 0);
        for (int i = 0; i < Symbols.Length; i++)
        {
            GameObject slot = Obj("Slot" + Symbols[i], board.gameObject, typeof(Image));
            GameObject chip = Obj("Chip", slot, typeof(Image));
            // Slots are 1.5 units apart on x, from 0 for A to 6 for E, leaving half-unit gaps
            // between the 1-unit slots.
            slot.transform.localPosition = new Vector3(1.5f * i, 0, 0);
            ((RectTransform)slot.transform).sizeDelta = ((RectTransform)chip.transform).sizeDelta = Vector2.one;
            Obj("Text", chip, typeof(Text)).GetComponent<Text>().text = Symbols[i];
            chip.AddComponent<BettingChip>();
            // The player's board starts with its slots empty, while the chip panel's slots keep
            // their chips.
            slot.AddComponent<BettingChipSlot>().emptyOnStart = empty;
        }
        return board;
    }

    // A wheel of five 72-degree slices under an arrow at the top; slice child 0/0 is the symbol, 0/3 the colour lights.
    static FortuneWheel Wheel()
    {
        GameObject wheel = Obj("Wheel", null, typeof(WheelSoundPlayer));
        wheel.GetComponent<WheelSoundPlayer>().clips = new[] { AudioClip.Make("Tick", 0.1f) };
        for (int i = 0; i < 5; i++)
        {
            GameObject slice = Obj("Slice" + Symbols[i], wheel, typeof(SpriteRenderer));
            // pts[0] stays at the origin, the wheel centre, so each slice is a fan from the centre
            // through three rim points.
            Vector2[] pts = new Vector2[4];
            for (int k = 0; k < 3; k++)
            {
                // Angles run clockwise from straight up (x from sine, y from cosine): slice 1 gets
                // rim points at 72, 108 and 144 degrees, radius 3.
                float a = (i * 72 + k * 36) * Mathf.Deg2Rad;
                pts[k + 1] = new Vector2(Mathf.Sin(a), Mathf.Cos(a)) * 3f;
            }
            slice.AddComponent<PolygonCollider2D>().points = pts;
            GameObject content = Obj("Content", slice);
            GameObject symbol = Obj("Symbol", content, typeof(Image));
            Obj("Highlight", symbol);
            Obj("Text", symbol, typeof(Text)).GetComponent<Text>().text = Symbols[i];
            Obj("X", content);
            Obj("Y", content);
            GameObject lights = Obj("ColorLights", content);
            // Lights are created in Colors order, which Shown relies on when it maps a child index
            // to a colour.
            foreach (BetColor c in Colors) Obj(c.ToString(), lights);
            slice.AddComponent<FortuneWheelSlice>();
        }
        foreach (Graphic g in wheel.GetComponentsInChildren<Graphic>()) g.raycastTarget = false; // the wheel takes no drops
        FortuneWheel w = wheel.AddComponent<FortuneWheel>();
        w.arrowTip = Obj("ArrowTip", null).transform;
        // The tip is at (0, 2), the same point Shown raycasts from, inside the radius-3 wheel.
        w.arrowTip.position = new Vector3(0, 2, 0);
        return w;
    }

    static void Build()
    {
        Camera cam = Obj("Main Camera", null, typeof(Camera)).GetComponent<Camera>();
        cam.orthographic = true;
        cam.transform.position = new Vector3(0, 0, -10);
        // Tagged so that Camera.main finds it for the phase checks.
        cam.gameObject.tag = "MainCamera";
        cam.gameObject.AddComponent<SnakeWheelCameraManager>();
        GameObject snake = Obj("Snake", null, typeof(Animator));
        snake.AddComponent<GamblingSnake>().headAnimator = Obj("Head", snake, typeof(Animator)).GetComponent<Animator>();

        GameObject go = Obj("Controller", null);
        // Kept inactive while its fields are filled, so the controller's Awake and OnEnable run
        // only at the final SetActive(true), with every reference set.
        go.SetActive(false);
        SnakeWheelGameController c = go.AddComponent<SnakeWheelGameController>();
        c.bettingAreaRectTransform = (RectTransform)Obj("BettingArea", go).transform;
        c.playerBettingBoard = Board("PlayerBoard", true);
        c.playerBettingBoard.lightsAnimator = c.playerBettingBoard.gameObject.AddComponent<Animator>();
        c.chipPanel = Board("ChipPanel", false);
        c.fortuneWheel = Wheel();
        c.confetti = go.AddComponent<ParticleSystem>();
        c.winEffect = Obj("Win", go);
        c.loseEffect = Obj("Lose", go);
        c.blackOverlay = Obj("Overlay", go);
        // All three start hidden; ToResult detects the result phase when GameObject.Find, which
        // only finds active objects, finds the overlay.
        foreach (GameObject e in new[] { c.winEffect, c.loseEffect, c.blackOverlay }) e.SetActive(false);
        c.scoreCounterBell = Obj("Bell", go, typeof(AudioSource)).GetComponent<AudioSource>();
        c.music = Obj("Music", go, typeof(AudioSource)).GetComponent<AudioSource>();
        c.excitementMusic = Obj("Excitement", go, typeof(AudioSource)).GetComponent<AudioSource>();

        GameObject toggles = Obj("ColorToggles", c.chipPanel.gameObject, typeof(ToggleGroup));
        c.chipPanel.toggleGroup = toggles.GetComponent<ToggleGroup>();
        // With switch-off allowed every toggle can be off, which leaves no colour bet.
        c.chipPanel.toggleGroup.allowSwitchOff = true;
        c.playerBettingBoard.colorIndicators = Colors.Select(col =>
        {
            BettingColor indicator = Obj("Indicator" + col, c.playerBettingBoard.gameObject).AddComponent<BettingColor>();
            indicator.color = col;
            Toggle t = Obj(col.ToString(), toggles, typeof(Image)).AddComponent<Toggle>();
            ((RectTransform)t.transform).sizeDelta = Vector2.one;
            t.group = c.chipPanel.toggleGroup;
            // Each toggle's value change calls Toggle on the matching indicator of the player's
            // board, so the colour picked on the chip panel is mirrored there.
            t.onValueChanged.AddPersistentListener(indicator, "Toggle");
            return indicator;
        }).ToArray();
        go.SetActive(true);
    }

    /// <summary>
    /// Paths go through GameObject.Find, so only active objects can be clicked.
    /// </summary>
    static void Click(string path) { PointerEvents.Click(GameObject.Find(path)); }

    /// <summary>
    /// Each click sends that symbol's chip from the chip panel to the player's board; clicking the
    /// chip on the board takes it back, as the second test shows.
    /// </summary>
    static void Bet(params string[] symbols) { foreach (string s in symbols) Click("ChipPanel/Slot" + s + "/Chip"); }

    // Runs to the betting (camera down), to the spin (camera back up) or to the result (the dark overlay).
    static void ToBetting() { Assert.True(EngineLoop.RunUntil(() => Camera.main.transform.position.y < -6.2f, 30f)); }
    static void ToSpin() { Assert.True(EngineLoop.RunUntil(() => Camera.main.transform.position.y > -0.1f, 15f)); }
    static void ToResult() { Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Controller/Overlay") != null, 40f)); }

    // What the wheel shows: the slice under the arrow and the colour lit on it.
    static (string, BetColor) Shown()
    {
        // A 2D raycast with zero direction returns a collider containing its origin, here the
        // slice polygon under the arrow tip.
        FortuneWheelSlice slice = Physics2D.Raycast(new Vector2(0, 2), Vector2.zero).collider.GetComponent<FortuneWheelSlice>();
        Transform lights = slice.transform.GetChild(0).GetChild(3);
        // Takes the first lit light in Colors order, or None when no light is on.
        BetColor lit = Colors.Where((c, i) => lights.GetChild(i).gameObject.activeSelf).DefaultIfEmpty(BetColor.None).First();
        return (slice.GetText(), lit);
    }

    static int Pay(BetColor color, bool symbols, BetColor bet)
    {
        // A matching colour bet is worth 20 for red, 10 for yellow and 5 for green; any other bet
        // or colour is 0.
        int value = bet == color ? (color == BetColor.Red ? 20 : color == BetColor.Yellow ? 10 : 5) : 0;
        // A hit symbol multiplies by 50 with a floor of 1: yellow bet and yellow shown gives 500,
        // yellow bet and red shown gives 50, and a yellow match with no symbol bet gives 10.
        return symbols ? 50 * Math.Max(value, 1) : value;
    }

    [Fact]
    public void ThreeRoundsOfBetsPayTheHitSymbolByItsColour()
    {
        NewLaunch();
        StartRound(Scene, Build);
        ToBetting();
        // Betting every symbol makes the symbol part certain, so only the colour decides the
        // payout.
        Bet(Symbols);
        Click("ChipPanel/ColorToggles/Yellow");
        ToResult();
        BetColor color = Shown().Item2;
        // The colour is read while the result shows; the counter is checked eight seconds of
        // frames later.
        EngineLoop.Run(8f);
        int first = Pay(color, true, BetColor.Yellow);
        Assert.Equal(first, ScoreCounter.GetCount());

        // A round with no chips and no colour clicked must add nothing, so nothing from the first
        // round's bets carries over.
        ToBetting();
        ToResult();
        EngineLoop.Run(8f);
        Assert.Equal(first, ScoreCounter.GetCount());

        ToBetting();
        Click("ChipPanel/ColorToggles/Yellow");
        ToResult();
        color = Shown().Item2;
        // The last round bets on the colour alone; RunToEnd returns the final score, the first
        // payout plus this one.
        Assert.Equal(first + Pay(color, false, BetColor.Yellow), RunToEnd());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ChipTakenBackIsNoBetAndTheColourBetIsLockedInTheSpin()
    {
        NewLaunch();
        StartRound(Scene, Build);
        ToBetting();
        Bet("A");
        // Clicking the chip on the player's board takes it back, leaving slot A empty and no
        // symbol bet.
        Click("PlayerBoard/SlotA/Chip");
        Assert.True(GameObject.Find("PlayerBoard/SlotA/Chip") == null);
        Click("ChipPanel/ColorToggles/Yellow");
        ToSpin();
        // Once the spin has started a toggle click is ignored and yellow stays on.
        Click("ChipPanel/ColorToggles/Red");
        Assert.True(GameObject.Find("ChipPanel/ColorToggles/Yellow").GetComponent<Toggle>().isOn);
        ToResult();
        // With no chip on A the asserted result pays Pay(Yellow, false, Yellow), which is 10.
        Assert.Equal(("A", BetColor.Yellow), Shown());
        EngineLoop.Run(8f);
        Assert.Equal(10, ScoreCounter.GetCount());

        ToBetting();
        // In the next betting phase the toggles respond again.
        Click("ChipPanel/ColorToggles/Red");
        Assert.True(GameObject.Find("ChipPanel/ColorToggles/Red").GetComponent<Toggle>().isOn);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AChipDraggedOntoAnEmptySlotIsBetOneDroppedElsewhereGoesBack()
    {
        NewLaunch();
        StartRound(Scene, Build);
        ToBetting();
        Func<string, Vector2> screen = path => Camera.main.WorldToScreenPoint(GameObject.Find(path).transform.position);
        // Chip D is dropped at world (-3, -6.5), left of every slot (slots start at x 0), so no
        // slot takes it.
        PointerEvents.Swipe(GameObject.Find("ChipPanel/SlotD/Chip"), screen("ChipPanel/SlotD"), Camera.main.WorldToScreenPoint(new Vector3(-3, -6.5f)));
        EngineLoop.Step(1);
        Assert.NotNull(GameObject.Find("ChipPanel/SlotD/Chip"));
        // Every chip must still be the child of a slot: none is left loose where it was dropped.
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<BettingChip>(), c => c.transform.parent.GetComponent<BettingChipSlot>() == null);
        Assert.False(GameObject.Find("Wheel/SliceD/Content/Symbol").transform.GetChild(0).gameObject.activeSelf); // not marked on the wheel
        // Chip B dropped on the player's empty slot C lands there, keeps its own symbol rather
        // than the slot's, and leaves its panel slot empty.
        PointerEvents.Swipe(GameObject.Find("ChipPanel/SlotB/Chip"), screen("ChipPanel/SlotB"), screen("PlayerBoard/SlotC"));
        Assert.Equal("B", GameObject.Find("PlayerBoard/SlotC/Chip").GetComponent<BettingChip>().Symbol);
        Assert.True(GameObject.Find("ChipPanel/SlotB/Chip") == null);
        ToSpin();
        // Entering the spin with a chip on the board sets the board animator's "Lit" trigger.
        Assert.True(GameObject.Find("PlayerBoard").GetComponent<Animator>().GetTriggerSet("Lit"));
        Assert.Empty(EngineLoop.Errors);
    }
}
