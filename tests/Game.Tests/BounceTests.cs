/*
 * Plays the bounce mini-game through whole rounds. NewLaunch resets the engine loop, registers the
 * elephant, diva, bottom, power-up and target prefabs by path, starts the round with Build's scene
 * and runs one frame. Build lays out the trampoline, the trapeze, the scoring ring, the power-up
 * system and the controller with its three spawners, and it keeps the pieces the tests need in the
 * static fields. The tests move the trampoline with a pointer drag and send 2D collision and
 * trigger events against an elephant's body to reach each scoring case.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static MiniGameFrame;

public class BounceTests
{
    const string Scene = "MiniGame_Bounce";

    static GameObject trampoline;
    static Collider2D trampolineCollider, ring;
    static Trapeze trapeze;

    /// <summary>
    /// SetParent with false keeps the child's local position at zero under its parent.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    static void Elephant(string path, bool diva)
    {
        GameObject root = EngineLoop.NewPrefab(path);
        Elephant e = root.AddComponent<Elephant>();
        e.isDiva = diva;
        e.mAnimator = root.AddComponent<Animator>();
        // An Enter trigger on the elephant's animator sends Dive to the elephant's root object.
        BananaPeelTests.OnTrigger(e.mAnimator, "Enter", "Dive");
        GameObject body = Obj("ElephantBody", root);
        // The moving parts are on the ElephantBody child, and Body and the tests reach its
        // collider and rigidbody through mTransform.
        e.mTransform = body.transform;
        e.mRigidbody = body.AddComponent<Rigidbody2D>();
        e.mRigidbody.bodyType = RigidbodyType2D.Kinematic;
        body.AddComponent<BoxCollider2D>();
        body.AddComponent<ElephantCollision>().mFallIndicator = Obj("FallIndicator", body);
        body.GetComponent<ElephantCollision>().mFallIndicator.SetActive(false);
        body.AddComponent<TrampolineBounceCollision>();
        // Velocity is capped per axis at 4 horizontally and 8 vertically; the second test sets
        // (10, -10) and reads back (4, -8).
        body.AddComponent<VelocityBrakes>().maximumMagnitude = new Vector2(4, 8);
    }

    static void NewLaunch()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "bounce-" + Guid.NewGuid().ToString("N"));
        Elephant("Bounce/Elephant", false);
        Elephant("Bounce/ElephantDiva", true);
        EngineLoop.NewPrefab("Bounce/ElephantBottom");
        BouncePowerUp p = EngineLoop.NewPrefab("Bounce/PowerUp").AddComponent<BouncePowerUp>();
        p.mRigidbody = p.gameObject.AddComponent<Rigidbody2D>();
        p.mCollider = p.gameObject.AddComponent<CircleCollider2D>();
        p.mAnimator = p.gameObject.AddComponent<Animator>();
        Target t = EngineLoop.NewPrefab("Bounce/Target").AddComponent<Target>();
        t.mAnimator = t.gameObject.AddComponent<Animator>();
        t.mCollider = t.gameObject.AddComponent<BoxCollider2D>();
        t.gameObject.AddComponent<TargetCollider>().target = t;
        StartRound(Scene, Build);
        // After this extra frame exactly one elephant is in play, as the first test asserts.
        EngineLoop.Step(1);
    }

    static void Build()
    {
        Camera cam = Obj("Main Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.orthographic = true;
        cam.transform.position = new Vector3(0, 0, -10);

        trampoline = Obj("Trampoline");
        // The trampoline starts at y -3.5, which stays the same while the first test drags it to x
        // 3.4.
        trampoline.transform.position = new Vector3(0, -3.5f, 0);
        trampoline.AddComponent<Trampoline>();
        GameObject tc = Obj("TrampolineCollider", trampoline);
        trampolineCollider = tc.AddComponent<BoxCollider2D>();
        tc.AddComponent<TrampolineCollision>().animator = tc.AddComponent<Animator>();

        trapeze = Obj("TrapezeCollider").AddComponent<Trapeze>();
        trapeze.gameObject.AddComponent<BoxCollider2D>();
        trapeze.animator = trapeze.gameObject.AddComponent<Animator>();
        trapeze.hangingElephant = Obj("HangingElephant", trapeze.gameObject);
        trapeze.hangingElephant.SetActive(false);
        trapeze.isIn = true;
        BounceRingController r = Obj("ScoreArea").AddComponent<BounceRingController>();
        ring = r.gameObject.AddComponent<BoxCollider2D>();
        r.mTransform = r.transform;
        r.animator = r.gameObject.AddComponent<Animator>();

        BouncePowerUpSystem powerUps = Obj("PowerUps").AddComponent<BouncePowerUpSystem>();
        powerUps.trampoline = trampoline;
        powerUps.barricade = Obj("Barricade").AddComponent<Barricade>();
        powerUps.barricade.mAnimator = powerUps.barricade.gameObject.AddComponent<Animator>();
        powerUps.barricade.trigger = powerUps.barricade.gameObject.AddComponent<BoxCollider2D>();
        // The barricade's trigger starts disabled.
        powerUps.barricade.trigger.enabled = false;

        BounceGameController c = Obj("Controller").AddComponent<BounceGameController>();
        c.elephantSpawner = c.gameObject.AddComponent<ElephantSpawner>();
        c.elephantSpawner.powerUpSystem = powerUps;
        c.elephantSpawner.discoBallAnimator = Obj("DiscoBall").AddComponent<Animator>();
        c.elephantSpawner.spotlightsAnimator = Obj("Spotlights").AddComponent<Animator>();
        c.powerUpSpawner = c.gameObject.AddComponent<BouncePowerUpSpawner>();
        c.powerUpSpawner.powerUpSystem = powerUps;
        c.targetSpawner = c.gameObject.AddComponent<TargetSpawner>();

        BounceAudioManager audio = Obj("BounceAudio").AddComponent<BounceAudioManager>();
        audio.trapezeSounds = audio.powerupSounds = audio.wooSounds = new[] { AudioClip.Make("Sfx", 1f) };
    }

    static Elephant[] Elephants() { return UnityEngine.Object.FindObjectsOfType<Elephant>(); }

    static Collider2D Body(Elephant e) { return e.mTransform.GetComponent<Collider2D>(); }

    static void Bounce(Elephant e)
    {
        // One trampoline contact followed by 0.6 s, which is longer than the half second in which
        // a repeat contact pays nothing.
        Physics2D.SendCollisionEnter2D(Body(e), trampolineCollider);
        EngineLoop.Run(0.6f);
    }

    [Fact]
    public void ARoundBouncesTheElephantsOnTheDraggedTrampolineAndShowsTheScore()
    {
        NewLaunch();
        Elephant first = Assert.Single(Elephants());
        Camera cam = Camera.main;
        // Drags from the trampoline's own screen point to the screen point of world (3.4, -3.5),
        // so it should end at x 3.4 to three decimals.
        PointerEvents.Swipe(trampoline, cam.WorldToScreenPoint(trampoline.transform.position), cam.WorldToScreenPoint(new Vector3(3.4f, -3.5f)), 5);
        Assert.Equal(3.4f, trampoline.transform.position.x, 3);

        Bounce(first);
        Bounce(first);
        // Each bounce pays 10, so two bounces give 20.
        Assert.Equal(20, ScoreCounter.GetCount());
        Assert.True(trampolineCollider.GetComponent<Animator>().GetTriggerSet("Bounce"));

        // Below the trampoline the elephant falls: it is destroyed within two frames and 10 is
        // taken back.
        first.mTransform.position = new Vector3(3.4f, -6f);
        EngineLoop.Step(2);
        Assert.True(first == null);
        Assert.Equal(10, ScoreCounter.GetCount());

        // Nothing else falls: the fifth elephant in play pays its bonus.
        Assert.Equal(10 + 150, RunToEnd());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void BouncesOnceAHalfSecondRingOfFireSpinTrapezeTargetAndTheBrakes()
    {
        NewLaunch();
        MiniGameUI ui = MiniGameUI.instance;
        Elephant e = Elephants()[0];
        // Two contacts in a row: the second comes inside half a second and pays nothing, so the
        // score is only 10.
        Physics2D.SendCollisionEnter2D(Body(e), trampolineCollider);
        Bounce(e);
        Assert.Equal(10, ScoreCounter.GetCount());

        Physics2D.SendTriggerExit(Body(e), ring);
        // Leaving the ring's trigger pays 50.
        Assert.Equal(60, ScoreCounter.GetCount());
        Assert.Equal("Ring of Fire!", ui.bonus.label.text);

        // At -600 degrees per second for 2.1 s the body turns 1260 degrees, three and a half
        // turns, and the spin pays 50.
        e.mRigidbody.angularVelocity = -600;
        EngineLoop.Run(2.1f);
        e.mRigidbody.angularVelocity = 0;
        Assert.Equal(110, ScoreCounter.GetCount());
        Assert.Equal("Spin Bonus!", ui.bonus.label.text);

        // Touching the trapeze swaps the elephant for the hanging one; 30 is paid within 3.5 s,
        // and within 5 more seconds the elephant is back and the hanging one is hidden.
        Physics2D.SendTriggerEnter(Body(e), trapeze.GetComponent<Collider2D>());
        Assert.False(e.gameObject.activeSelf);
        Assert.True(trapeze.hangingElephant.activeSelf);
        EngineLoop.Run(3.5f);
        Assert.Equal(140, ScoreCounter.GetCount());
        Assert.True(EngineLoop.RunUntil(() => e.gameObject.activeSelf, 5f));
        Assert.False(trapeze.hangingElephant.activeSelf);

        e.mRigidbody.velocity = new Vector2(10, -10);
        EngineLoop.Step(1);
        Assert.Equal(new Vector2(4, -8), e.mRigidbody.velocity);

        Target target = UnityEngine.Object.FindObjectOfType<Target>();
        int score = ScoreCounter.GetCount();
        Physics2D.SendTriggerEnter(Body(e), target.mCollider);
        // Hitting a target pays 25 and disables its collider at once.
        Assert.Equal(score + 25, ScoreCounter.GetCount());
        Assert.False(target.mCollider.enabled);
        EngineLoop.Run(BounceValues.targetLifeDuration); // the hit animation has not removed it yet
        Assert.False(target.mCollider.enabled);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void FourElephantsStartTheDiscoAndTheFifthPaysInAReplayedRoundToo()
    {
        NewLaunch();
        // Both rounds, the second one started by clicking Restart, must give the same results, so
        // the score and the elephants start again each round.
        for (int round = 0; round < 2; round++)
        {
            // Waits up to 30 s for the multiplier to reach x2, by which point four elephants are
            // in play.
            Assert.True(EngineLoop.RunUntil(() => ScoreCounter.GetMultiplier() == ScoreMultiplier.x2, 30f));
            Assert.Equal(4, Elephants().Length);
            // The fifth elephant, and at least one diva among the five, brings the score to
            // exactly 150 within 10 s; this test never bounces, so that is the whole score.
            Assert.True(EngineLoop.RunUntil(() => ScoreCounter.GetCount() == 150, 10f), "round " + round);
            Assert.Equal(5, Elephants().Length);
            Assert.True(Array.Exists(Elephants(), e => e.isDiva));
            Assert.Equal(150, RunToEnd());
            PointerEvents.Click(GameObject.Find("Restart"));
            // Waits until the restarted round's timer is running.
            Assert.True(EngineLoop.RunUntil(() => GameManagerSinglePlayer.instance.miniGameTime > 0, 10f));
        }
        Assert.Empty(EngineLoop.Errors);
    }
}
