/*
 * Plays the banana-peel mini-game end to end on the test engine loop. Build assembles a banana
 * prefab with its peel, a gorilla, a spawner, audio and a controller, and each test calls
 * NewLaunch and StartRound before driving the round with pointer swipes. ClipEvent stands in for
 * animation events by turning an animator trigger into a SendMessage in the next LateUpdate.
 * Current waits for the gorilla's banana to reach the empty state, Feed swipes its peel downward
 * and Trash swipes it to the right. The tests then read the score, the multiplier and the tickets.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static MiniGameFrame;

public class BananaPeelTests
{
    const string Scene = "MiniGame_BananaPeel";

    // The animator controller's part (also for other games' tests): a trigger set fires its clip's animation event.
    public class ClipEvent : MonoBehaviour
    {
        public Animator animator;
        public string trigger, message;
        /// <summary>
        /// The trigger is reset before sending, so each SetTrigger gives one message; SendMessage
        /// reaches every component on this GameObject, so the message name must match a method
        /// there.
        /// </summary>
        void LateUpdate() { if (animator.GetTriggerSet(trigger)) { animator.ResetTrigger(trigger); SendMessage(message); } }
    }

    internal static void OnTrigger(Animator a, string trigger, string message)
    {
        ClipEvent e = a.gameObject.AddComponent<ClipEvent>();
        e.animator = a; e.trigger = trigger; e.message = message;
    }

    /// <summary>
    /// Set by each Build and read by Current, Feed and the tests.
    /// </summary>
    static Gorilla gorilla;

    static void Build()
    {
        GameObject prefab = EngineLoop.NewPrefab("BananaPeel/Banana");
        Banana banana = prefab.AddComponent<Banana>();
        banana.bananaState = Banana.State.goingToPlayArea;
        banana.mAnimator = prefab.AddComponent<Animator>();
        // When the banana's ThrowAtGorilla trigger is set, Hit is sent to the banana's own object
        // in the next LateUpdate.
        OnTrigger(banana.mAnimator, "ThrowAtGorilla", "Hit");
        banana.leftPeelAnimator = Child<Animator>(prefab, "LeftPeel");
        banana.rightPeelAnimator = Child<Animator>(prefab, "RightPeel");
        banana.mMolds = new[] { Child(prefab, "Mold0", false), Child(prefab, "Mold1", false) };
        banana.bananaEyeTarget = Child(prefab, "EyeTarget");
        Peel peel = Child<Peel>(prefab, "Peel");
        peel.gameObject.AddComponent<BoxCollider2D>();
        peel.banana = banana;
        peel.leftPeelAnimator = banana.leftPeelAnimator;
        peel.rightPeelAnimator = banana.rightPeelAnimator;
        peel.topMarker = Child(prefab, "Top");
        peel.topMarker.transform.localPosition = new Vector3(0, 1, 0);
        peel.bottomMarker = Child(prefab, "Bottom");
        peel.bottomMarker.transform.localPosition = new Vector3(0, -1, 0);

        Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.orthographic = true;
        cam.transform.position = new Vector3(0, 0, -10);

        GameObject g = new GameObject("Gorilla");
        gorilla = g.AddComponent<Gorilla>();
        gorilla.mAnimator = g.AddComponent<Animator>();
        // Each entry is trigger:message split at the colon; for example, a Hit trigger sends
        // HitFace to the gorilla.
        foreach (string t in new[] { "Swallow:DigestBanana", "Open:Open", "Close:Close", "Hit:HitFace" })
            OnTrigger(gorilla.mAnimator, t.Split(':')[0], t.Split(':')[1]);
        gorilla.mArmAnimator = Child<Animator>(g, "Arm");
        gorilla.mBodyAnimator = Child<Animator>(g, "Body");
        gorilla.mEyes = Child<GooglyEyes>(g, "Eyes");
        gorilla.mParticles = Child<ParticleSystem>(g, "Particles");

        BananaSpawner spawner = gorilla.spawner = new GameObject("Spawner").AddComponent<BananaSpawner>();
        spawner.gorilla = gorilla;
        spawner.peelOff = Child(spawner.gameObject, "PeelOff", false);
        spawner.peelOff.AddComponent<PeelOff>();
        spawner.hand = Child<InstructionHand>(spawner.gameObject, "Hand");
        spawner.hand.peelArrow = Child(spawner.hand.gameObject, "PeelArrow", false);
        spawner.hand.discardArrow = Child(spawner.hand.gameObject, "DiscardArrow", false);

        BananaPeelAudioManager audio = new GameObject("BananaAudio").AddComponent<BananaPeelAudioManager>();
        // All five clip lists share one one-second clip, so every list the game picks from has an
        // entry.
        audio.happys = audio.angrys = audio.approves = audio.disaproves = audio.slaps = new[] { AudioClip.Make("Sfx", 1f) };

        BananaPeelGameController c = new GameObject("Controller").AddComponent<BananaPeelGameController>();
        c.spawner = spawner;
        c.gorilla = gorilla;
    }

    static void NewLaunch()
    {
        EngineLoop.Reset();
        // A new temp folder for each launch, so nothing that an earlier test saved is read back.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "banana-" + Guid.NewGuid().ToString("N"));
    }

    /// <summary>
    /// RunUntil gives up after 2 seconds without failing, and its result is ignored, so a banana
    /// that never reaches empty is still returned.
    /// </summary>
    static Banana Current() { EngineLoop.RunUntil(() => gorilla.currentBanana.bananaState == Banana.State.empty, 2f); return gorilla.currentBanana; }

    static GameObject PeelOf(Banana b) { return b.GetComponentInChildren<Peel>().gameObject; }

    // Peels the banana down (feeding the gorilla once its mouth is open) or throws it right.
    static void Feed(Banana b, bool mouthOpen = true)
    {
        // Waits up to 5 seconds for the mouth state asked for; passing false lets a test hit a
        // closed mouth.
        EngineLoop.RunUntil(() => gorilla.open == mouthOpen, 5f);
        // A downward swipe at x 640 from y 500 to 200 in five steps, then three frames before the
        // caller asserts.
        PointerEvents.Swipe(PeelOf(b), new Vector2(640, 500), new Vector2(640, 200), 5);
        EngineLoop.Step(3);
    }

    static void Trash(Banana b)
    {
        // A horizontal swipe at y 360 from x 300 to 1000 in four steps; Trash then runs 40 frames,
        // against 3 for Feed.
        PointerEvents.Swipe(PeelOf(b), new Vector2(300, 360), new Vector2(1000, 360), 4);
        EngineLoop.Step(40);
    }

    [Fact]
    public void ARoundFeedsTheGorillaAndShowsTheScore()
    {
        NewLaunch();
        StartRound(Scene, Build);
        // The bar starts at 60 seconds, and at most one second may have passed by now.
        Assert.InRange(TimeBar.RemainingTime(), 59f, 60f);
        Banana first = Current();
        Assert.True(first.isGood);
        Assert.True(gorilla.spawner.hand.peelArrow.activeSelf);

        Feed(first);
        // Feeding destroys the banana, so it now compares equal to null and a new banana is
        // current.
        Assert.True(first == null);
        Assert.Equal(5, ScoreCounter.GetCount());
        Assert.False(gorilla.spawner.hand.peelArrow.activeSelf);
        Assert.NotNull(gorilla.currentBanana);

        int tickets = PlayerMemory.Tickets;
        // RunToEnd returns the final score, and finishing the round adds one ticket.
        Assert.Equal(5, RunToEnd());
        Assert.Equal(tickets + 1, PlayerMemory.Tickets);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void GoodFedAndBadTrashedScoreAndTwoAndFourInARowRaiseTheMultiplier()
    {
        NewLaunch();
        StartRound(Scene, Build);
        int expected = 0, fed = 0, trashed = 0;
        // Stops once five good bananas have been fed and at least one bad one has been trashed, or
        // after 30 bananas.
        for (int i = 0; i < 30 && (fed < 5 || trashed < 1); i++)
        {
            Banana b = Current();
            if (b.isGood)
            {
                // The multiplier follows the feeds so far: feeds 1 and 2 pay 5, feeds 3 and 4 pay
                // 10, and the fifth pays 15, so five feeds give 5+5+10+10+15 = 45. A trashed bad
                // banana pays a flat 5 and leaves this count as it is.
                expected += 5 * (fed < 2 ? 1 : fed < 4 ? 2 : 3);
                fed++;
                Feed(b);
            }
            else
            {
                // A bad banana shows at least one of its molds.
                Assert.True(Array.Exists(b.mMolds, m => m.activeSelf));
                expected += 5;
                trashed++;
                Trash(b);
            }
            Assert.Equal(expected, ScoreCounter.GetCount());
        }
        Assert.Equal(ScoreMultiplier.x3, ScoreCounter.GetMultiplier());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TrashingAGoodOneFeedingABadOneOrHittingAClosedMouthCostsFiveAndDropsTheMultiplier()
    {
        NewLaunch();
        StartRound(Scene, Build);
        for (int fed = 0, i = 0; fed < 2 && i < 20; i++)
            if (Current().isGood) { Feed(Current()); fed++; } else Trash(Current());
        // Two feeds in a row give x2 before the penalties are tried.
        Assert.Equal(ScoreMultiplier.x2, ScoreCounter.GetMultiplier());

        // Trashes bad bananas, at most nine, until a good one is current; trashing that good one
        // costs 5 and resets the multiplier to x1.
        for (int i = 0; i < 9 && !Current().isGood; i++) Trash(Current());
        int score = ScoreCounter.GetCount();
        Trash(Current());
        Assert.Equal(score - 5, ScoreCounter.GetCount());
        Assert.Equal(ScoreMultiplier.x1, ScoreCounter.GetMultiplier());

        // Feeds good bananas until a bad one comes up; feeding that bad one also costs 5.
        for (int i = 0; i < 9 && Current().isGood; i++) Feed(Current());
        score = ScoreCounter.GetCount();
        Feed(Current());
        Assert.Equal(score - 5, ScoreCounter.GetCount());

        for (int i = 0; i < 9 && !Current().isGood; i++) Trash(Current());
        score = ScoreCounter.GetCount();
        // With a good banana current, Feed waits for the mouth to close; hitting it plays the
        // gorilla's particles and costs 5.
        Feed(Current(), false);
        Assert.True(gorilla.mParticles.isPlaying);
        Assert.Equal(score - 5, ScoreCounter.GetCount());
        Assert.Empty(EngineLoop.Errors);
    }
}
