/*
 * Plays the frog catapult mini-game on the headless engine loop. NewLaunch registers the frog
 * prefab and one platform prefab per type. Build lays out the camera, hammer, catapult, frog
 * queue, two platform rows and the water. Shoot swipes the hammer and waits for the throw, and
 * Land stands in for physics by placing the frog on a platform and sending trigger events. Build
 * sets the static catapult, rows, water and hammer that the helpers read, so StartRound(Scene,
 * Build) must come first.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class FrogTests
{
    const string Scene = "MiniGame_Frog";
    static FrogCatapult catapult;
    static FrogLandingPlatformRow[] rows;
    static BoxCollider water;
    static GameObject hammer;

    static void NewLaunch()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "frog-" + Guid.NewGuid().ToString("N"));
        PlayerMemory.PlayerName = "Ada";
        // The frog's rigidbody starts kinematic, so the frog does not fall before launch. Its Body
        // child carries the collider that Land and the water trigger events are sent for.
        GameObject frog = EngineLoop.NewPrefab("FrogBog/Frog");
        Rigidbody rb = frog.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        GameObject body = Obj(frog, "Body");
        body.AddComponent<BoxCollider>();
        body.AddComponent<CollisionDetector>();
        FrogProjectile p = frog.AddComponent<FrogProjectile>();
        p.mainRigidbody = rb;
        p.body = body;
        p.animator = frog.AddComponent<Animator>();
        // One prefab is registered per LandingPlatformType value, under "FrogBog/" plus the
        // value's name. Each is a trigger with a Splash particle child.
        foreach (LandingPlatformType type in Enum.GetValues(typeof(LandingPlatformType)))
        {
            GameObject platform = EngineLoop.NewPrefab("FrogBog/" + type);
            platform.AddComponent<BoxCollider>().isTrigger = true;
            platform.AddComponent<FrogLandingPlatform>().platformType = type;
            Obj(platform, "Splash").AddComponent<ParticleSystem>();
        }
    }

    /// <summary>
    /// Unlike the eel version, this one takes a depth z and never deactivates. Positions are world
    /// coordinates, because the parent is set without keeping the world position.
    /// </summary>
    static GameObject Obj(GameObject parent, string name, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    static void Build()
    {
        Camera cam = Obj(null, "Main Camera", 0, 0, -10).AddComponent<Camera>();
        cam.gameObject.tag = "MainCamera";
        cam.orthographic = true;
        cam.orthographicSize = 5;

        // The hammer is built inactive and activated only after its head, trail helper and power
        // meter are assigned. Positions are world x values: arm at -3, head and meter at -1.
        hammer = Obj(null, "Hammer");
        hammer.SetActive(false);
        GameObject arm = Obj(hammer, "Arm", -3);
        FrogHammer h = hammer.AddComponent<FrogHammer>();
        h.hammerHead = Obj(arm, "Head", -1);
        h.hammerHead.AddComponent<TrailRenderer>();
        h.hammerHead.AddComponent<TrailRendererHelper>().gradients = new Gradient[0];
        GameObject meter = Obj(h.hammerHead, "Meter", -1);
        meter.AddComponent<LineRenderer>();
        meter.AddComponent<FrogHammerPowerMeter>().colors = new[] { Color.green, Color.yellow, Color.red };
        hammer.SetActive(true);

        GameObject root = Obj(null, "Bog");
        root.SetActive(false);
        root.AddComponent<FrogGameController>();
        root.AddComponent<FrogColliderManager>();
        GameObject c = Obj(root, "Catapult", 0, -2);
        catapult = c.AddComponent<FrogCatapult>();
        catapult.button = Obj(c, "Button", 0, -2).transform;
        catapult.thrower = Obj(c, "Thrower", 0, -2).transform;
        catapult.impactParticles = Obj(c, "Impact").AddComponent<ParticleSystem>();
        FrogQueue queue = Obj(root, "Queue").AddComponent<FrogQueue>();
        // The first queue position is a child of the thrower, so the seated frog moves with the
        // throwing arm. The other two are waiting spots beside the catapult.
        queue.positions = new[] { Obj(catapult.thrower.gameObject, "Seat", 0, -1.5f).transform, Obj(root, "Spot1", -1, -3).transform, Obj(root, "Spot2", -2, -3).transform };

        rows = new FrogLandingPlatformRow[2];
        for (int i = 0; i < 2; i++)
        {
            // Row i sits at depth 5 + 5i (5 and 10) and scores 50 × (i + 1) (50 and 100).
            // Platforms spawn every second at x = -8 and move at speed 6 toward the end point at x
            // = 8, at the same depth.
            GameObject r = Obj(root, "Row" + i, -8, 0, 5 + 5 * i);
            rows[i] = r.AddComponent<FrogLandingPlatformRow>();
            rows[i].score = 50 * (i + 1);
            rows[i].spawnTimeInterval = 1f;
            rows[i].platformSpeed = 6f;
            rows[i].endPoint = Obj(root, "End" + i, 8, 0, 5 + 5 * i).transform;
        }
        // The water trigger sits at depth 5, the same as row 0.
        GameObject w = Obj(root, "Water", 0, -1, 5);
        water = w.AddComponent<BoxCollider>();
        water.isTrigger = true;
        w.AddComponent<OceanBottom>().splashes = Enumerable.Range(0, 5).Select(i => Obj(w, "Splash" + i).AddComponent<ParticleSystem>()).ToArray();
        root.SetActive(true);
    }

    // The player drags the hammer down by `pixels` and lets go; returns the frog once the catapult has thrown it.
    static FrogProjectile Shoot(float pixels, out float throwerAngle)
    {
        // Waits up to 5 seconds for a frog to be loaded, plus 2 frames, then swipes the hammer
        // from (400, 300) straight down by `pixels` in 5 steps. The throw counts as done once the
        // frog has no parent, within 2 seconds.
        Assert.True(EngineLoop.RunUntil(() => FrogCatapult.IsLoaded(), 5f));
        EngineLoop.Step(2);
        FrogProjectile frog = catapult.loadedFrog;
        PointerEvents.Swipe(hammer, new Vector2(400, 300), new Vector2(400, 300 - pixels), 5, null, 0, 1);
        Assert.True(EngineLoop.RunUntil(() => frog.transform.parent == null, 2f));
        // The thrower's angle from its rest rotation shows whether the arm swung.
        throwerAngle = Quaternion.Angle(catapult.thrower.localRotation, Quaternion.identity);
        return frog;
    }

    static Collider BodyOf(FrogProjectile frog) { return frog.body.GetComponent<Collider>(); }

    // The physics engine: the frog comes down on the newest platform of the row and stays on it.
    static FrogLandingPlatform Land(FrogProjectile frog, int row)
    {
        // The platform nearest the row's own position is the one closest to the spawn point. The
        // frog is moved onto it, gets one trigger enter, and then gets trigger stay for 45 frames.
        FrogLandingPlatform platform = rows[row].GetComponentsInChildren<FrogLandingPlatform>()
            .OrderBy(p => Vector3.Distance(p.transform.position, rows[row].transform.position)).First();
        frog.transform.position = platform.transform.position;
        Collider pad = platform.GetComponent<Collider>();
        Physics.SendTriggerEnter(pad, BodyOf(frog));
        for (int i = 0; i < 45; i++)
        {
            Physics.SendTriggerStay(pad, BodyOf(frog));
            EngineLoop.Step(1);
        }
        return platform;
    }

    static int Bonus(LandingPlatformType t)
    {
        // Any other platform type gives no bonus. For example, a frog on row 1 (worth 100) that
        // lands on a TeaCup is expected to score 250.
        return t == LandingPlatformType.MartiniGlass ? 200 : t == LandingPlatformType.TeaCup ? 150 : t == LandingPlatformType.BathRing ? 100 : t == LandingPlatformType.WaterLilyFlower ? 50 : 0;
    }

    [Fact]
    public void ARoundScoresAFrogLandingOnAPlatform()
    {
        NewLaunch();
        MiniGameFrame.StartRound(Scene, Build);
        FrogLandingPlatform platform = Land(Shoot(150, out _), 1);
        int expected = 100 + Bonus(platform.platformType);
        Assert.Equal(expected, ScoreCounter.GetCount());
        Assert.Equal(expected, MiniGameFrame.RunToEnd());
        Assert.Empty(EngineLoop.Errors);
    }

    [Theory]
    [InlineData(150f, 800f)]
    public void TheHammerChargeSetsTheLaunchForceAndTheFrogLeavesOnTheSwing(float pixels, float force)
    {
        NewLaunch();
        MiniGameFrame.StartRound(Scene, Build);
        FrogProjectile frog = Shoot(pixels, out float throwerAngle);
        // A 150-pixel swipe is expected to give a force of 800, so the velocity is (0, 800, 400).
        // The rigidbody is no longer kinematic, and the thrower has swung between 5 and 90
        // degrees.
        Assert.Equal(new Vector3(0, 1f, 0.5f) * force, frog.mainRigidbody.velocity);
        Assert.False(frog.mainRigidbody.isKinematic);
        Assert.InRange(throwerAngle, 5f, 90f);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheThirdAndFifthLandingsInARowRaiseTheMultiplierAndASplashResetsIt()
    {
        NewLaunch();
        MiniGameFrame.StartRound(Scene, Build);
        // All five landings are on row 0. Each adds 50 × multiplier plus the platform bonus, so
        // the fifth adds 150 plus its bonus.
        var multipliers = new[] { ScoreMultiplier.x1, ScoreMultiplier.x1, ScoreMultiplier.x2, ScoreMultiplier.x2, ScoreMultiplier.x3 };
        int score = 0;
        foreach (ScoreMultiplier m in multipliers)
        {
            FrogLandingPlatform platform = Land(Shoot(150, out _), 0);
            score += 50 * (int)m + Bonus(platform.platformType);
            Assert.Equal(m, ScoreCounter.GetMultiplier());
            Assert.Equal(score, ScoreCounter.GetCount());
        }
        FrogProjectile missed = Shoot(150, out _);
        // The sixth frog is put over the water and sent a trigger enter. After 2 frames it has
        // been destroyed (Unity's == null), the multiplier is back to x1 and the score is
        // unchanged.
        missed.transform.position = new Vector3(1, -1, 5);
        Physics.SendTriggerEnter(water, BodyOf(missed));
        EngineLoop.Step(2);
        Assert.True(missed == null);
        Assert.Equal(ScoreMultiplier.x1, ScoreCounter.GetMultiplier());
        Assert.Equal(score, ScoreCounter.GetCount());
        Assert.Empty(EngineLoop.Errors);
    }
}
