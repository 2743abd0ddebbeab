/*
 * Plays the target-shooting mini-game scene frame by frame and checks aiming, firing, scoring,
 * streaks, misses, the ring skillshot and bombs. NewLaunch registers the ball and two target
 * prefabs, and Build returns the scene builder StartRound calls, with one spawning layer for the
 * chosen target types and a ring skillshot. Run steps frames and, after each, turns a target's
 * Hit, Timeout or Popup trigger into playing "Gone" or "Up". Fire taps to launch a ball, Hits
 * reports its collisions to the physics engine, and Delta measures what a step adds to the score
 * counter.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static MiniGameFrame;

public class TargetShootingTests
{
    const string Scene = "MiniGame_TargetShooting";

    static void NewLaunch()
    {
        EngineLoop.Reset();
        // Each run saves into its own temporary folder.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "shoot-" + Guid.NewGuid().ToString("N"));
        GameObject ball = EngineLoop.NewPrefab("TargetShooting/Ball");
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
        ball.AddComponent<TargetShootingBall>();
        // Gangsters score 10 and bombs -25 when hit.
        Target(EngineLoop.NewPrefab("TargetShooting/Gangster"), ShootingTargetType.Gangster, 10);
        Target(EngineLoop.NewPrefab("TargetShooting/Bomb"), ShootingTargetType.Bomb, -25);
    }

    static GameObject Obj(string name, GameObject parent, Vector3 pos)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = pos;
        return go;
    }

    // A target: the root's animator tells it it moved out on entering "Gone"; its collider is on a child.
    static TargetShootingTarget Target(GameObject go, ShootingTargetType type, int score)
    {
        go.AddComponent<Animator>().AddBehaviour(ScriptableObject.CreateInstance<TargetShootingTargetSMBehaviour>(), "Gone");
        go.AddComponent<AudioSource>();
        // The collider is on the child Body, which is why Hits looks it up with
        // GetComponentInChildren.
        Obj("Body", go, Vector3.zero).AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 0.5f);
        TargetShootingTarget t = go.AddComponent<TargetShootingTarget>();
        t.targetType = type;
        t.score = score;
        // Every target built here has visibleForSeconds set to four.
        t.visibleForSeconds = 4f;
        return t;
    }

    static Action Build(params ShootingTargetType[] types)
    {
        // Returned as a closure so each test picks the target types before StartRound builds the
        // scene.
        return () =>
        {
            Camera cam = Obj("Main Camera", null, new Vector3(0, 0, -10)).AddComponent<Camera>();
            cam.gameObject.tag = "MainCamera";
            // A wide collider behind the targets at z 20 gives a fired ball something to hit on a
            // miss.
            Obj("Backdrop", null, new Vector3(0, 0, 20)).AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
            GameObject crosshair = Obj("Crosshair", null, Vector3.zero);
            crosshair.AddComponent<SpriteRenderer>();
            crosshair.AddComponent<Crosshair>();
            // The cannon sits at z -5, so a freshly fired ball has z < 0, which Fire searches for.
            GameObject cannonGo = Obj("Cannon", null, new Vector3(0, -4, -5));
            cannonGo.AddComponent<Animator>();
            TargetShootingCannon cannon = cannonGo.AddComponent<TargetShootingCannon>();
            cannon.crosshair = crosshair.transform;
            cannon.cannonBase = Obj("Base", cannon.gameObject, Vector3.zero).transform;
            cannon.cannonPipe = Obj("Pipe", cannon.cannonBase.gameObject, Vector3.up).transform;
            cannon.mouth = Obj("Mouth", cannon.cannonPipe.gameObject, Vector3.forward).transform;

            GameObject go = Obj("Controller", null, Vector3.zero);
            // Kept inactive until every field is set, so its components wake fully wired.
            go.SetActive(false);
            TargetShootingSettings s = go.AddComponent<TargetShootingSettings>();
            // Multiplier modifiers are 0.8 for x2 and 0.6 for x3, spawn waits run from 1 to 2
            // seconds, and x2 takes 3 hits and x3 takes 5; the streak test reaches x2 with one
            // triple hit.
            s.x2MultiplierTimeModifier = s.x2MultiplierMinWaitTimeModifier = s.x2MultiplierMaxWaitTimeModifier = 0.8f;
            s.x3MultiplierTimeModifier = s.x3MultiplierMinWaitTimeModifier = s.x3MultiplierMaxWaitTimeModifier = 0.6f;
            (s.smallestWaitTimeBeforeNewTargetIsSpawned, s.longestWaitTimeBeforeNewTargetIsSpawned) = (1f, 2f);
            (s.nrofHitsToX2Multiplier, s.nrofHitsToX3Multiplier) = (3, 5);
            TargetShootingAudio audio = go.AddComponent<TargetShootingAudio>();
            // Every public field of the audio component gets a one-clip array named after the
            // field.
            foreach (var f in typeof(TargetShootingAudio).GetFields()) f.SetValue(audio, new[] { AudioClip.Make(f.Name, 0.5f) });
            TargetShootingGameController c = go.AddComponent<TargetShootingGameController>();
            c.targetPool = Obj("TargetPool", go, Vector3.zero).transform;
            GameObject layerGo = Obj("Layer", null, new Vector3(0, 0, 10));
            layerGo.SetActive(false);
            TargetSpawningLayer layer = layerGo.AddComponent<TargetSpawningLayer>();
            layer.targetTypesInLayer = types;
            Curve3D line = Obj("Line", layerGo, Vector3.zero).AddComponent<Curve3D>();
            // The layer's line runs along x from -5 to 5, at the layer's z of 10.
            line.curveX = new AnimationCurve(new Keyframe(0, -5), new Keyframe(1, 5));
            layerGo.SetActive(true);
            c.targetSpawningLayers = new[] { layer };
            GameObject ring = Obj("Ring", null, new Vector3(0, 2, 5));
            ring.SetActive(false);
            // The ring is a skillshot target worth 100, filled while inactive and then activated
            // like the controller.
            c.skillshot = Target(ring, ShootingTargetType.Skillshot, 100);
            c.skillshot.extraHitAnimator = ring.AddComponent<Animator>();
            // Its collider is a trigger, so a ball passes through and raises trigger enter and
            // exit instead of a collision.
            ring.GetComponentInChildren<BoxCollider>(true).isTrigger = true;
            Obj("Fire", ring, Vector3.zero).AddComponent<ParticleSystem>();
            ring.SetActive(true);
            go.SetActive(true);
        };
    }

    // The frames, with the targets' state machines: a hit or a time-out ends in "Gone", a pop-up shows them again.
    static void Run(float seconds)
    {
        // 60 frames per second asked for: Run(0.1f) is 6 frames and Run(1f) is 60.
        for (int i = 0; i < seconds * 60; i++)
        {
            EngineLoop.Step(1);
            foreach (Animator a in UnityEngine.Object.FindObjectsOfType<TargetShootingTarget>().Select(t => t.GetComponent<Animator>()))
            {
                // Each trigger is reset once handled, so one request plays its state once.
                foreach (string trigger in new[] { "Hit", "Timeout", "Popup" })
                    if (a.GetTriggerSet(trigger)) { a.ResetTrigger(trigger); a.Play(trigger == "Popup" ? "Up" : "Gone"); }
            }
        }
    }

    static TargetShootingTarget[] Live(ShootingTargetType type)
    {
        // Only active, unhit targets at the scene root count; the parent check leaves out targets
        // held under another transform, such as the pool.
        return UnityEngine.Object.FindObjectsOfType<TargetShootingTarget>()
            .Where(t => t.targetType == type && t.transform.parent == null && t.gameObject.activeInHierarchy && !t.HasBeenHit()).ToArray();
    }

    // A tap fires a ball from the cannon; the physics engine reports what it hits.
    static TargetShootingBall Fire()
    {
        Input.SetMouseButtonDown(0);
        EngineLoop.Step(1);
        // The new ball is the one active ball still at z below 0; Single fails if there is none or
        // more than one.
        return UnityEngine.Object.FindObjectsOfType<TargetShootingBall>().Single(b => b.gameObject.activeInHierarchy && b.transform.position.z < 0);
    }

    static void Hits(TargetShootingBall ball, params Component[] targets)
    {
        // One collision per target, against its child box collider, all from the same ball.
        foreach (Component t in targets) Physics.SendCollisionEnter(ball.GetComponent<Collider>(), t.GetComponentInChildren<BoxCollider>());
        // Moving the ball past the backdrop to z 31 takes it out of the next Fire's z < 0 search.
        ball.transform.position = new Vector3(0, 0, 31);
    }

    [Fact]
    public void TiltAimsATapFiresAndAHitTargetScores()
    {
        NewLaunch();
        StartRound(Scene, Build(ShootingTargetType.Gangster));
        Transform crosshair = GameObject.Find("Crosshair").transform;
        Vector3 start = crosshair.position;
        // Tilting right for one second moves the crosshair more than ten units right.
        Input.acceleration = new Vector3(0.2f, -0.3f, 0);
        Run(1f);
        Assert.True(crosshair.position.x > start.x + 10);
        Input.acceleration = new Vector3(-0.2f, -0.8f, 0);
        Run(1f);
        Assert.True(crosshair.position.x < -10 && crosshair.position.y < -4);
        Input.acceleration = new Vector3(0, -0.55f, 0);

        Hits(Fire(), Live(ShootingTargetType.Gangster)[0]);
        Run(0.1f);
        // One gangster hit scores 10, which is also the final score.
        Assert.Equal(10, ScoreCounter.GetCount());
        Assert.Equal(10, RunToEnd());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ASecondRoundSpawnsFreshTargets()
    {
        NewLaunch();
        StartRound(Scene, Build(ShootingTargetType.Gangster));
        Run(0.5f);
        Hits(Fire(), Live(ShootingTargetType.Gangster)[0]);
        while (TimeBar.IsCountingDown()) Run(1f);
        Run(1f);
        RunToEnd();
        // Restart through the end-game overlay's single-player buttons.
        PointerEvents.Click(GameObject.Find("MiniGameGUI/EndGameOverlay/SinglePlayerButtons/Restart"));
        // Waits until the new round's clock is running.
        Assert.True(EngineLoop.RunUntil(() => GameManagerSinglePlayer.instance.miniGameTime > 0, 10f));
        Run(3f);
        Assert.Empty(EngineLoop.Errors);
        TargetShootingTarget[] targets = Live(ShootingTargetType.Gangster);
        Assert.NotEmpty(targets);
        Hits(Fire(), targets[0]);
        Run(0.1f);
        // The counter starts over, so one hit is 10 again.
        Assert.Equal(10, ScoreCounter.GetCount());
    }

    // Waits until live targets of all the types are up at once (n of the first type).
    static TargetShootingTarget[] Up(int n, params ShootingTargetType[] types)
    {
        // At most 400 steps of 0.1 seconds, 40 seconds of frames; if the wait runs out, Take
        // returns fewer than n, or indexing throws when a type has none.
        for (int i = 0; i < 400 && (Live(types[0]).Length < n || types.Any(t => Live(t).Length == 0)); i++) Run(0.1f);
        // n targets of the first type followed by one of each other type, in the order given.
        return Live(types[0]).Take(n).Concat(types.Skip(1).Select(t => Live(t)[0])).ToArray();
    }

    static TargetShootingTarget Next(ShootingTargetType type) { return Up(1, type)[0]; }

    static int Delta(Action act) { int before = ScoreCounter.GetCount(); act(); return ScoreCounter.GetCount() - before; }

    /// <summary>
    /// Whether any Text in the scene shows exactly this string.
    /// </summary>
    static bool Shown(string text) { return UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.text == text); }

    [Fact]
    public void StreaksMultiHitsMissesAndTheRingOfFire()
    {
        NewLaunch();
        StartRound(Scene, Build(ShootingTargetType.Gangster));
        TargetShootingTarget[] g = Up(3, ShootingTargetType.Gangster);
        TargetShootingBall ball = Fire();
        // One ball hitting three gangsters adds 10 + 10 + 50 + 10 + 100 = 200 and makes three
        // hits, which sets the x2 multiplier.
        Assert.Equal(10 + 10 + 50 + 10 + 100, Delta(() => Hits(ball, g[0], g[1], g[2])));
        Assert.True(Shown("Triple Hit!"));
        Assert.Equal(ScoreMultiplier.x2, ScoreCounter.GetMultiplier());
        ball = Fire();
        // At x2 a gangster scores 20.
        Assert.Equal(20, Delta(() => Hits(ball, Next(ShootingTargetType.Gangster))));

        ball = Fire();
        // Hitting the backdrop is a miss: it shows "Miss!" and drops the multiplier back to x1.
        Hits(ball, GameObject.Find("Backdrop").transform);
        Assert.True(Shown("Miss!"));
        Assert.Equal(ScoreMultiplier.x1, ScoreCounter.GetMultiplier());

        TargetShootingTarget ring = Next(ShootingTargetType.Skillshot);
        Collider ringCollider = ring.GetComponentInChildren<BoxCollider>();
        // The ball enters the ring's trigger and leaves 2 units nearer (dz -2) or farther (dz +2);
        // only passing through towards larger z scores the 100.
        foreach (float dz in new[] { -2f, 2f })
        {
            ball = Fire();
            int gained = Delta(() =>
            {
                Physics.SendTriggerEnter(ball.GetComponent<Collider>(), ringCollider);
                ball.transform.position += new Vector3(0, 0, dz);
                Physics.SendTriggerExit(ball.GetComponent<Collider>(), ringCollider);
            });
            Assert.Equal(dz > 0 ? 100 : 0, gained);
            // With no targets, Hits only moves the ball out of the way.
            Hits(ball);
        }
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ABombLeftAloneFizzlesForPointsAndAHitOneCostsAndBreaksTheStreak()
    {
        NewLaunch();
        StartRound(Scene, Build(ShootingTargetType.Gangster, ShootingTargetType.Bomb));
        // Waits up to 80 quarter-seconds, 20 seconds, for the first score, which must be a bomb
        // left alone fizzling for 25.
        for (int i = 0; i < 80 && ScoreCounter.GetCount() == 0; i++) Run(0.25f);
        Assert.Equal(25, ScoreCounter.GetCount());
        Assert.True(Shown("Fizzled!"));

        // Two gangster hits at 10, then a hit bomb costs 25 and breaks the streak, so two more
        // gangster hits stay at 10 and the multiplier at x1 because the streak never reaches
        // three.
        for (int i = 0; i < 2; i++) { TargetShootingBall b = Fire(); Assert.Equal(10, Delta(() => Hits(b, Next(ShootingTargetType.Gangster)))); }
        TargetShootingBall ball = Fire();
        Assert.Equal(-25, Delta(() => Hits(ball, Next(ShootingTargetType.Bomb))));
        for (int i = 0; i < 2; i++) { TargetShootingBall b = Fire(); Assert.Equal(10, Delta(() => Hits(b, Next(ShootingTargetType.Gangster)))); }
        Assert.Equal(ScoreMultiplier.x1, ScoreCounter.GetMultiplier());

        TargetShootingTarget[] both = Up(1, ShootingTargetType.Gangster, ShootingTargetType.Bomb);
        ball = Fire();
        // One ball hitting a gangster and a bomb together scores 10 - 25 = -15.
        Assert.Equal(10 - 25, Delta(() => Hits(ball, both)));
        Assert.Empty(EngineLoop.Errors);
    }
}
