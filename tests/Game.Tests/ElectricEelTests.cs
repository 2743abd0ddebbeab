/*
 * Plays the electric eel mini-game on the headless engine loop and checks the result. Each round
 * resets the engine, builds the scene by hand in Build, grabs the ring with a simulated pointer
 * and keeps dragging it onto the eel. It then checks score, multiplier, vibration and logged
 * errors. Grab must run before Follow, because Follow moves the static finger and fingerAt that
 * Grab sets. The last three tests drive EelBody and AudioCollection on bare objects, without a
 * round.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class ElectricEelTests
{
    const string Scene = "MiniGame_ElectricEel";
    /// <summary>
    /// Shared static state: Build assigns ring and gold, Grab assigns finger and fingerAt, and
    /// Follow and the tests read them. Every round must run Build and Grab first.
    /// </summary>
    static EelRing ring;
    static GameObject gold;
    static PointerEventData finger;
    static Vector3 fingerAt;

    /// <summary>
    /// The resets run before each test, and persistent data goes to a uniquely named temp folder,
    /// so saved scores and settings from one test cannot reach another.
    /// </summary>
    static void NewLaunch()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "eel-" + Guid.NewGuid().ToString("N"));
        PlayerMemory.PlayerName = "Ada";
    }

    /// <summary>
    /// The object is parented with worldPositionStays false, and only then is its position set, so
    /// x and y are world coordinates, not offsets from the parent. The active flag is applied last.
    /// </summary>
    static GameObject Obj(GameObject parent, string name, float x = 0, float y = 0, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.position = new Vector3(x, y, 0);
        go.SetActive(active);
        return go;
    }

    static void Build()
    {
        // The root stays inactive until the end of Build, so the components only wake once every
        // reference assigned below is in place.
        GameObject root = Obj(null, "ElectricEel", active: false);
        Camera cam = Obj(root, "Main Camera").AddComponent<Camera>();
        cam.gameObject.tag = "MainCamera";
        cam.orthographic = true;
        cam.orthographicSize = 5;
        cam.transform.position = new Vector3(0, 0, -10);
        root.AddComponent<ElectricEelGameController>();

        GameObject e = Obj(root, "Eel");
        ElectricEel eel = e.AddComponent<ElectricEel>();
        eel.eelBodyTransform = Obj(e, "Body").transform;
        eel.eelBodyTransform.gameObject.AddComponent<LineRenderer>();
        eel.eelBodyTransform.gameObject.AddComponent<EelBody>();
        GameObject fin = Obj(e, "Fin");
        fin.AddComponent<LineRenderer>();
        Obj(fin, "Shadow").AddComponent<LineRenderer>();
        fin.AddComponent<EelFin>();
        eel.eelHead = Obj(e, "Head").transform;
        eel.eelHeadRenderer = eel.eelHead.gameObject.AddComponent<SpriteRenderer>();
        eel.electriefiedHead = Obj(e, "ElectrifiedHead", active: false);
        eel.flippers = Obj(e, "Flippers");
        eel.eyeTarget = Obj(e, "EyeTarget").transform;
        Obj(eel.eelHead.gameObject, "Eyes").AddComponent<GooglyEyes>().pupils = new GooglyEyePupil[0];

        GameObject r = Obj(root, "Ring");
        // The move group, ring center and crab all sit at y = -1. The two edges are 0.8 to either
        // side of the center, so the ring spans x from -0.8 to 0.8.
        GameObject group = Obj(r, "MoveGroup", 0, -1);
        ring = r.AddComponent<EelRing>();
        ring.moveGroup = group.transform;
        ring.ringCenter = Obj(group, "Center", 0, -1).transform;
        ring.ringEdges = new[] { Obj(group, "EdgeL", -0.8f, -1).transform, Obj(group, "EdgeR", 0.8f, -1).transform };
        ring.flashes = new[] { Obj(group, "FlashL", active: false), Obj(group, "FlashR", active: false) };
        ring.ringSpriteRenderers = new[] { group.AddComponent<SpriteRenderer>() };
        // Both sprite fields share the same one-element array.
        ring.altRingSprites = ring.normalRingSprites = new Sprite[1];
        ring.electrifiedBg = Obj(root, "ElectrifiedBg", active: false);
        GameObject crab = Obj(group, "Crab", 0, -1);
        crab.AddComponent<Animator>();
        crab.AddComponent<RingBearerCrab>();
        Obj(crab, "Shell").AddComponent<SpriteRenderer>().gameObject.AddComponent<ShaderBuddyRecolorR>();
        r.AddComponent<BoxCollider>();

        GameObject sea = Obj(root, "SeaBottom");
        SeaBottomScroller scroller = sea.AddComponent<SeaBottomScroller>();
        // The gold coin is registered as a prefab and is the only entry the scroller can place;
        // both side-specific lists are empty.
        gold = EngineLoop.NewPrefab("GoldCoin");
        gold.AddComponent<SeaBottomObject>();
        gold.AddComponent<GoldCoin>();
        scroller.leftSideObjects = scroller.rightSideObjects = new GameObject[0];
        scroller.anySideObjects = new[] { gold };
        GameObject caustics = Obj(root, "Caustics");
        caustics.AddComponent<MeshRenderer>();
        scroller.causticsAnimator = caustics.AddComponent<AnimateMultipleExposedUV>();
        scroller.causticsAnimator.textureProperties = new[] { "_DistortionTexture_ST", "_CausticsTexture_ST" };
        root.SetActive(true);
    }

    /// <summary>
    /// With the orthographic camera at z = -10 and size 5, this gives the pixel position the
    /// pointer events need.
    /// </summary>
    static Vector2 Screen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

    static void Grab()
    {
        // One frame is stepped first. The pointer with id 0 is then pressed and begins dragging
        // exactly at the ring center's screen position.
        EngineLoop.Step(1);
        fingerAt = ring.ringCenter.position;
        finger = PointerEvents.BeginDrag(ring.gameObject, PointerEvents.PointerDown(ring.gameObject, PointerEvents.NewPointer(Screen(fingerAt), 0)));
    }

    // The player's finger keeps the ring centred on the eel (shifted sideways by `off`) for the given time.
    static void Follow(float seconds, float off = 0f)
    {
        // The loop counts frames, not game time. At 60 frames a second it runs `seconds` of play,
        // but with FrameDuration 0.1, Follow(0.5f) runs 30 frames, which is 3 seconds of game
        // time.
        for (int i = 0; i < seconds * 60; i++)
        {
            // c is the eel's center at the ring's current offset from the eel. The finger moves by
            // the gap between that point (plus the sideways off) and the ring center, which pulls
            // the ring back onto the eel every frame.
            Vector3 c = ElectricEel.Instance.GetEelCenterPositionAt(ring.ringCenter.position - ElectricEel.Instance.Transform.position);
            fingerAt += c + Vector3.right * off - ring.ringCenter.position;
            PointerEvents.Drag(finger, Screen(fingerAt), ring.gameObject);
            EngineLoop.Step(1);
        }
    }

    [Fact]
    public void ARoundTicksPointsWhileTheRingRidesTheEel()
    {
        NewLaunch();
        MiniGameFrame.StartRound(Scene, Build);
        Grab();
        Follow(12f);
        // After 12 seconds of clean riding, there has been no vibration, the multiplier is x2 and
        // the count is 140 to 150. The final shown score must match the counter and exceed 150, so
        // points still arrive after the finger lifts.
        Assert.Equal(0, Handheld.VibrateCount);
        Assert.Equal(ScoreMultiplier.x2, ScoreCounter.GetMultiplier());
        Assert.InRange(ScoreCounter.GetCount(), 140, 150);
        PointerEvents.EndDrag(finger);
        int shown = MiniGameFrame.RunToEnd();
        Assert.Equal(ScoreCounter.GetCount(), shown);
        Assert.True(shown > 150);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AtTenFramesASecondTheMainCounterGetsEveryPointTheTickerShows()
    {
        NewLaunch();
        MiniGameFrame.StartRound(Scene, Build);
        Grab();
        int before = ScoreCounter.GetCount();
        // The frame duration is changed only after Grab, so the round starts at the normal rate.
        // The check compares the visible ticker text with the points gained since then.
        EngineLoop.FrameDuration = 0.1f;
        Follow(0.5f);
        EndlessScoreTicker ticker = UnityEngine.Object.FindObjectOfType<EndlessScoreTicker>();
        Assert.Equal(ticker.scoreTexts.First(t => t.gameObject.activeSelf).text, (ScoreCounter.GetCount() - before).ToString());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TouchingTheEelShocksResetsTheMultiplierAndStopsTheEelTillTheRingIsDraggedAgain()
    {
        NewLaunch();
        MiniGameFrame.StartRound(Scene, Build);
        Grab();
        // 10.5 seconds builds up the x2 multiplier. Then 6 frames with the finger pushed 0.6 to
        // the side make the ring touch the eel: one vibration, the multiplier back at x1, the eel
        // stopped, and either the background or a flash lit.
        Follow(10.5f);
        Assert.Equal(ScoreMultiplier.x2, ScoreCounter.GetMultiplier());
        Follow(0.1f, off: 0.6f);
        Assert.Equal(1, Handheld.VibrateCount);
        Assert.Equal(ScoreMultiplier.x1, ScoreCounter.GetMultiplier());
        Assert.False(ElectricEel.Instance.IsMoving());
        Assert.True(ring.electrifiedBg.activeSelf || ring.flashes[0].activeSelf);
        int kept = ScoreCounter.GetCount();
        PointerEvents.EndDrag(finger);
        // Three seconds after letting go, the eel is still stopped, the flash is off and at most
        // one point has been added. Grabbing again and following for a second restarts the eel and
        // adds 3 to 10 points.
        EngineLoop.Run(3f);
        Assert.False(ElectricEel.Instance.IsMoving());
        Assert.False(ring.flashes[0].activeSelf);
        Assert.InRange(ScoreCounter.GetCount(), kept, kept + 1);
        Grab();
        Follow(1f);
        Assert.True(ElectricEel.Instance.IsMoving());
        Assert.InRange(ScoreCounter.GetCount(), kept + 3, kept + 10);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void GoldUnderTheCrabScoresFiftyTimesTheMultiplierOnce()
    {
        NewLaunch();
        MiniGameFrame.StartRound(Scene, Build);
        Grab();
        Follow(10.5f);
        int before = ScoreCounter.GetCount();
        Transform sea = UnityEngine.Object.FindObjectOfType<SeaBottomScroller>().transform;
        // The copy is placed under the scroller, 0.3 up and right of the crab. Follow(0.05f) then
        // runs 3 frames.
        GameObject coin = UnityEngine.Object.Instantiate(gold, sea, false);
        coin.transform.position = RingBearerCrab.Transform.position + new Vector3(0.3f, 0.3f, 0);
        Follow(0.05f);
        Assert.False(coin.activeSelf);
        Assert.Equal("GoldCoin", coin.name);
        // With the x2 multiplier this is 50 × 2 = 100, plus up to two riding points. The coin is
        // deactivated, so it does not score twice.
        Assert.InRange(ScoreCounter.GetCount() - before, 100, 102);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AfterAWideTurnTheEelMayTurnBackOntoItsOwnTrack()
    {
        NewLaunch();
        // EelBody runs on its own here. After Init and one frame, the private turnTowardsX is read
        // by reflection after each of 4000 MoveBody(2f) calls. The size of every change is
        // recorded.
        EelBody body = new GameObject("Body").AddComponent<EelBody>();
        body.Init();
        EngineLoop.Step(1);
        FieldInfo target = typeof(EelBody).GetField("turnTowardsX", BindingFlags.NonPublic | BindingFlags.Instance);
        var steps = new List<float>();
        float last = (float)target.GetValue(body);
        for (int i = 0; i < 4000; i++)
        {
            body.MoveBody(2f);
            float now = (float)target.GetValue(body);
            if (now != last) steps.Add(Mathf.Abs(now - last));
            Assert.InRange(now, -2f, 2f);
            last = now;
        }
        // The target must stay within -2 to 2 and change more than 30 times, and at least one
        // change must be smaller than 0.5.
        Assert.True(steps.Count > 30);
        Assert.Contains(steps, s => s < 0.5f);
        Assert.Empty(EngineLoop.Errors);
    }

    // The shock's collection sounds, asked for in a scene where no AudioManager has woken (the scene started on its own),
    // are skipped.
    [Fact]
    public void CollectionSoundsWithoutAnAudioManagerAreSkipped()
    {
        NewLaunch();
        AudioCollectionItem shock = new AudioCollectionItem { key = "ElectricShock", audioClips = new[] { AudioClip.Make("Zap") } };
        new GameObject("AudioCollection").AddComponent<AudioCollection>().collections = new[] { shock };
        // Both play calls must complete with no AudioManager present, and they must not create
        // one.
        AudioCollection.PlaySoundFromCollection("ElectricShock", 0, 1f);
        AudioCollection.PlayRandomSoundFromCollection("ElectricShock", 1f);
        Assert.Null(AudioManager.Instance);
    }

    [Fact]
    public void TheBodyPointsPastTheNeckStartAtTheGivenLengthAlongTheBody()
    {
        NewLaunch();
        EelBody body = new GameObject("Body").AddComponent<EelBody>();
        body.Init();
        // Three body points are requested at distance 0.09 (0.3 squared). The first is expected at
        // y = -0.3 to four decimal places.
        Assert.Equal(-0.3f, body.GetBodyPointsAtDistFromNeck(0.3f * 0.3f, 3)[0].y, 4);
    }
}
