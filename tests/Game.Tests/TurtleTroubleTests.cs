/*
 * Tests the turtle-trouble minigame by stepping a simulated engine loop. NewLaunch resets the
 * loop, points saved data at a fresh temp folder and registers the floatie and row prefabs. Build
 * then assembles the scene when StartRound runs it, so every test calls NewLaunch before
 * StartRound. Fly turns one press-hold-release into a landing, checking what lies under the rabbit
 * with Under. Land repeats flights, waiting out each fall, until a wanted floatie is reached, and
 * returns the points that landing added.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static MiniGameFrame;
using Floatie = TurtleLandingPlatform;

public class TurtleTroubleTests
{
    const string Scene = "MiniGame_TurtleTrouble";

    /// <summary>
    /// Parents with worldPositionStays false, so pos is local to the parent; passing active false
    /// lets callers set fields before the object's components run Awake.
    /// </summary>
    static GameObject Obj(string name, GameObject parent, Vector3 pos, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = pos;
        go.SetActive(active);
        return go;
    }

    // A fresh launch with the pack owned (as a purchase would) and the rows' and floaties' prefabs.
    static void NewLaunch()
    {
        EngineLoop.Reset();
        // A new folder per launch keeps saved progress from one test out of the next.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "turtle-" + Guid.NewGuid().ToString("N"));
        PlayerMemory.SetIAPPackageOwned(IAPPackage.Package1);
        // The list index r doubles as the rarity (0, 1, 2 cast below); for uncommons the area
        // class pairs entries, so indices 0 and 1 give 0, and 2 and 3 give 1.
        var lists = new[] { TurtleTroubleFloaties.floatieCommons, TurtleTroubleFloaties.floatieUncommons, TurtleTroubleFloaties.floatieRares };
        for (int r = 0; r < 3; r++)
            for (int i = 0; i < lists[r].Length; i++)
                foreach (string suffix in lists[r][i] == Floatie.Type.Ball ? new[] { "1", "2", "3", "4" } : new[] { "" })
                {
                    GameObject go = EngineLoop.NewPrefab("TurtleTrouble/Floatie" + lists[r][i] + suffix);
                    go.tag = "TurtleTroubleTurtle";
                    go.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1f);
                    Floatie f = go.AddComponent<Floatie>();
                    (f.mType, f.mRarity, f.mAreaClass) = (lists[r][i], (Floatie.Rarity)r, r == 1 ? i / 2 : i);
                }
        GameObject row = EngineLoop.NewPrefab("TurtleTrouble/TurtleRow");
        TurtleLandingPlatformRow rowScript = row.AddComponent<TurtleLandingPlatformRow>();
        rowScript.endPoint = Obj("EndPoint", row, Vector3.zero).transform;
        // Flags and the flag collider start inactive, so an active FlagCollider in the third test
        // can only come from the game switching it on.
        rowScript.mFlags = Obj("Flags", row, Vector3.zero, false);
        rowScript.mFlagCollider = Obj("FlagCollider", row, Vector3.zero, false);
        rowScript.mFlagCollider.AddComponent<BoxCollider2D>().size = new Vector2(10, 0.5f);
        rowScript.mNumberObject = Obj("Number", row, Vector3.zero, false);
        rowScript.mNumberText = Obj("Text", rowScript.mNumberObject, Vector3.zero).AddComponent<Text>();
        rowScript.wallSections.Add(Obj("Wall", row, Vector3.zero));
    }

    static void Build()
    {
        Camera cam = Obj("Main Camera", null, new Vector3(0, 0, -10)).AddComponent<Camera>();
        cam.orthographic = true;
        cam.gameObject.tag = "MainCamera";
        // Created inactive so the row settings below are in place before Awake, which Unity runs
        // only when the object becomes active.
        GameObject systems = Obj("SYSTEMS", null, Vector3.zero, false);
        TurtleTroubleRowManager rows = systems.AddComponent<TurtleTroubleRowManager>();
        // Eight rows spaced 2 apart, matching rowDistance 2.
        rows.rowYPositions = new[] { 9f, 7f, 5f, 3f, 1f, -1f, -3f, -5f };
        (rows.rowMoveTime, rows.spawnTimeInterval, rows.turtleMoveTime, rows.rowDistance, rows.preWarmRows) = (0.1f, 3f, 10f, 2f, true);
        rows.backgroundImage = Obj("Background", systems, Vector3.zero).transform;
        rows.backgroundImage.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        systems.SetActive(true);

        // Also created inactive, so the rabbit's references are assigned before its Awake runs.
        GameObject rabbitGo = Obj("Rabbit", null, new Vector3(0, -6, 0), false);
        rabbitGo.tag = "TurtleTroubleRabbit";
        TurtleTroubleRabbit rabbit = rabbitGo.AddComponent<TurtleTroubleRabbit>();
        rabbit.hand = Obj("Hand", null, new Vector3(0, -4, 0)).transform;
        rabbit.waterEditor = Obj("Water", null, Vector3.zero).AddComponent<AnimateMultipleExposedUV>();
        rabbit.waterEditor.gameObject.AddComponent<MeshRenderer>();
        rabbit.mSprite = Obj("Sprite", rabbitGo, Vector3.zero).transform;
        rabbit.mShadowSprite = Obj("Shadow", rabbitGo, Vector3.zero).transform;
        rabbit.mCollider = rabbitGo.AddComponent<CircleCollider2D>();
        rabbit.mCollider.radius = 0.3f;
        rabbit.mAnimator = rabbitGo.AddComponent<Animator>();
        rabbitGo.SetActive(true);
        GameObject input = Obj("Input", null, Vector3.zero);
        input.AddComponent<BoxCollider2D>();
        input.AddComponent<TurtleTroubleInputManager>();
        Obj("Controller", null, Vector3.zero).AddComponent<TurtleTroubleGameController>().juneBug = rabbit;
    }

    static TurtleTroubleRabbit Rabbit { get { return TurtleTroubleRabbit.instance; } }

    // The floatie the rabbit would land on now (the same test as the rabbit's own search).
    static Floatie Under()
    {
        // Same shape as the rabbit's own search: a circle of the collider radius (0.3) at its
        // position, keeping turtle-tagged colliders whose bounds also intersect the rabbit's.
        return Physics2D.OverlapCircleAll(Rabbit.transform.position, Rabbit.mCollider.radius)
            .Where(c => c.CompareTag("TurtleTroubleTurtle") && c.bounds.Intersects(Rabbit.mCollider.bounds))
            .Select(c => c.GetComponent<Floatie>()).FirstOrDefault();
    }

    static PointerEventData Down() { return PointerEvents.PointerDown(GameObject.Find("Input")); }

    // Holds until a wanted floatie is under the rabbit (or over water when none is wanted), then lets go.
    static Floatie Fly(Func<Floatie, bool> want)
    {
        // The floatie the rabbit starts on is excluded below, so a flight must reach a different
        // one.
        Transform from = Rabbit.transform.parent;
        PointerEventData touch = Down();
        // After 230 frames the hold ends even if nothing wanted came, so the landing may be on an
        // unwanted floatie.
        for (int i = 0; i < 230; i++)
        {
            EngineLoop.Step(1);
            Floatie f = Under();
            // With no predicate the hold ends as soon as nothing is under the rabbit, forcing a
            // fall into the water.
            if (want == null ? f == null : f != null && f.transform != from && want(f)) break;
        }
        PointerEvents.PointerUp(touch.pointerPress, touch);
        EngineLoop.Step(1);
        // One frame after release, a READY rabbit has landed and is parented to that floatie; any
        // other state counts as a miss.
        return Rabbit.state == TurtleTroubleRabbit.State.READY ? Rabbit.transform.parent.GetComponent<Floatie>() : null;
    }

    static int Points(Floatie f) { return new[] { 25, 50, 75 }[(int)f.mRarity]; }

    [Fact]
    public void HoldFliesLettingGoLandsOnAFloatieForPointsAndAMissFallsIn()
    {
        NewLaunch();
        StartRound(Scene, Build);
        int score = 0;
        for (int i = 0; i < 3; i++)
        {
            // Only the first flight tilts right and waits until x > 0.5, showing tilt steers;
            // later flights take any floatie.
            Input.acceleration = new Vector3(i == 0 ? 0.5f : 0, -0.5f, 0);
            Floatie f = Fly(x => Rabbit.transform.position.x > 0.5f || i > 0);
            Assert.NotNull(f);
            Assert.True(i > 0 || Rabbit.transform.position.x > 0.5f);
            score += Points(f);
        }
        // Up to 300 above the plain rarity points allows for bonuses such as a streak or a flag.
        Assert.InRange(ScoreCounter.GetCount() - score, 0, 300);
        score = ScoreCounter.GetCount();
        Assert.Null(Fly(null));
        Assert.Equal(TurtleTroubleRabbit.State.RECOVERING, Rabbit.state);
        // After 3 seconds of recovery the rabbit is READY again, placed at y = -3.
        EngineLoop.Run(3f);
        Assert.Equal(TurtleTroubleRabbit.State.READY, Rabbit.state);
        Assert.Equal(-3f, Rabbit.transform.position.y, 3);
        // The fall paid nothing, and nothing more is scored before the round ends.
        Assert.Equal(score, RunToEnd());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AFullFlightGrowsToItsPeakHalfway()
    {
        NewLaunch();
        StartRound(Scene, Build);
        float peak = 0;
        Down();
        // The peak sprite scale is tracked on every check, stopping once scaling has begun and the
        // rabbit is no longer JUMPING, with a 5 second limit.
        Assert.True(EngineLoop.RunUntil(() => (peak = Mathf.Max(peak, Rabbit.mSprite.localScale.x)) > 0 && Rabbit.state != TurtleTroubleRabbit.State.JUMPING, 5f));
        Assert.InRange(peak, 1.45f, 1.5f);
        Assert.Empty(EngineLoop.Errors);
    }

    // Flights until the rabbit lands on a wanted floatie; the points that landing paid.
    static int Land(Func<Floatie, bool> want, out Floatie f)
    {
        // Up to 30 flights; after a fall, 3 seconds pass so the rabbit can recover before the next
        // try.
        for (int i = 0; i < 30; i++)
        {
            int before = ScoreCounter.GetCount();
            f = Fly(want);
            // want is checked again because Fly may hit its frame cap and land on an unwanted
            // floatie, which just leads to another flight.
            if (f != null && want(f)) return ScoreCounter.GetCount() - before;
            if (f == null) EngineLoop.Run(3f);
        }
        throw new InvalidOperationException("no such floatie came");
    }

    static Floatie.Type Ball = Floatie.Type.Ball;

    [Fact]
    public void LandingsPayByRarityNotTwiceForOneFloatieAndThreeOfAKindPayTheStreakBonus()
    {
        NewLaunch();
        StartRound(Scene, Build);
        Floatie f;
        Assert.Equal(25, Land(x => x.mType == Ball, out f));
        // A press and release with no frame between them leaves the rabbit on the same floatie.
        PointerEventData tap = Down();
        PointerEvents.PointerUp(tap.pointerPress, tap);
        Assert.Same(f.transform, Rabbit.transform.parent);
        Assert.Equal(25, Land(x => x.mType == Ball, out f));
        // The third ball in a row pays 25 plus a 100 bonus; the fourth pays only 25, so the streak
        // count restarts after a bonus.
        Assert.Equal(25 + 100, Land(x => x.mType == Ball, out f));
        Assert.Equal(25, Land(x => x.mType == Ball, out f));
        Assert.Equal(50, Land(x => x.mRarity == Floatie.Rarity.Uncommon, out f));
        Assert.Equal(75, Land(x => x.mRarity == Floatie.Rarity.Rare, out f));

        Collider2D flag = null;
        // Lands on anything, up to 10 times, until a row has switched its flag collider on.
        for (int i = 0; i < 10 && flag == null; i++)
        {
            Land(x => true, out f);
            flag = UnityEngine.Object.FindObjectsOfType<BoxCollider2D>().FirstOrDefault(c => c.name == "FlagCollider" && c.gameObject.activeInHierarchy);
        }
        int score = ScoreCounter.GetCount();
        // Leaving the flag trigger pays 100 and hides the flag collider.
        Physics2D.SendTriggerExit(Rabbit.mCollider, flag);
        Assert.Equal(score + 100, ScoreCounter.GetCount());
        Assert.False(flag.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void FifteenSecondsAliveDoubleThePointsAndAFallSinksWithTheFloatieLeftAndEndsTheMultiplier()
    {
        NewLaunch();
        StartRound(Scene, Build);
        Floatie f = null;
        while (ScoreCounter.GetMultiplier() == ScoreMultiplier.x1) Land(x => true, out f);
        Floatie.Type last = f.mType;
        // A type other than the last one avoids a streak bonus, so the payout is the doubled
        // rarity points alone; an uncommon pays 2 × 50 = 100.
        int paid = Land(x => x.mType != last, out f);
        Assert.Equal(2 * Points(f), paid);

        // The rabbit stays parented to the floatie it left, and the fall resets the multiplier to
        // x1.
        Assert.Null(Fly(null));
        Assert.Same(f.transform, Rabbit.transform.parent);
        Assert.Equal(ScoreMultiplier.x1, ScoreCounter.GetMultiplier());
        EngineLoop.Run(3f);
        Assert.Equal(TurtleTroubleRabbit.State.READY, Rabbit.state);
        // Once recovered, the rabbit is no longer parented to any floatie.
        Assert.Null(Rabbit.transform.parent);
        Assert.Empty(EngineLoop.Errors);
    }
}
