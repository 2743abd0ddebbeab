/*
 * Tests the ice-swirl mini-game with its physics replaced by a scripted system. Start registers a
 * test system whose fixed update, Fall, moves swirl nodes and whose update, Animate, fires the
 * crocodile's close-mouth event; it also registers the node and line prefabs and two crocodile
 * sounds, then builds one level for each number passed in. Build assembles the scene under an
 * inactive root and activates it last, so no component's Awake or OnEnable runs before its
 * references are set. Fall reads the shared layout function and landed set to place each swirl,
 * and tests change layout to shape the pile. Level waits for a level's score count to begin and
 * end, and returns the points it added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static MiniGameFrame;

public class IceSwirlTests
{
    static IceSwirlManager manager;
    static IceCreamCone cone;
    static Collider2D leaving, penalty;
    static readonly HashSet<IceSwirlNode> landed = new HashSet<IceSwirlNode>();
    // Where the k-th swirl to land comes to rest, from the cone's height probe: a column by default.
    static Func<int, Vector2> layout;

    static void Start(params int[] levels)
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "swirl-" + Guid.NewGuid().ToString("N"));
        PlayerMemory.PlayerName = "Player";
        PlayerMemory.SetIAPPackageOwned(IAPPackage.Package1);
        // landed and layout are statics, so both are reset before each round.
        landed.Clear();
        layout = k => new Vector2(0, 0.4f * k);
        // On reset the system is registered again by name alone, without Fall or Animate.
        EngineLoop.RegisterSystem("IceSwirlTests", update: Animate, fixedUpdate: Fall, reset: () => EngineLoop.RegisterSystem("IceSwirlTests"));
        GameObject node = EngineLoop.NewPrefab("IceSwirlNode");
        // The node is tagged and layered with the manager's swirl tag name, so the game can find
        // it by either.
        node.tag = IceSwirlManager.iceSwirlTag;
        node.layer = LayerMask.NameToLayer(IceSwirlManager.iceSwirlTag);
        IceSwirlNode n = node.AddComponent<IceSwirlNode>();
        n.m_gameObject = node;
        n.m_transform = node.transform;
        n.m_rigidbody2D = node.AddComponent<Rigidbody2D>();
        node.AddComponent<CircleCollider2D>().radius = 0.15f;
        IceSwirlLine line = EngineLoop.NewPrefab("IceSwirlLine").AddComponent<IceSwirlLine>();
        line.m_lineRenderer = line.gameObject.AddComponent<LineRenderer>();
        line.shaderBuddyRecolorR = line.gameObject.AddComponent<ShaderBuddyRecolorR>();
        EngineLoop.RegisterResource("Sounds/crocodileChew", AudioClip.Make("crocodileChew", 1f));
        EngineLoop.RegisterResource("Sounds/crocodileSwallow", AudioClip.Make("crocodileSwallow", 1f));
        StartRound("MiniGame_IceSwirl", () => Build(levels));
    }

    static void Build(int[] levels)
    {
        Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.orthographic = true;
        cam.transform.position = new Vector3(0, 0, -10);
        GameObject root = new GameObject("IceSwirl");
        root.SetActive(false);
        GameObject m = Child(root, "Manager");
        manager = m.AddComponent<IceSwirlManager>();
        manager.levelDatas = ScriptableObject.CreateInstance<IceSwirlLevelsData>();
        // One level per number, each with that many swirl nodes, in the order given.
        foreach (int nodes in levels) manager.levelDatas.levels.Add(new IceSwirlLevel { nrSwirlNodes = nodes });
        manager.sprinklesBurst = m.AddComponent<ParticleSystem>();
        manager.printerAnimator = m.AddComponent<Animator>();
        manager.squirtLoop = m.AddComponent<AudioSource>();
        manager.malfunctionLoop = m.AddComponent<AudioSource>();
        IceSwirlPrinter printer = Child<IceSwirlPrinter>(root, "Printer");
        printer.visualsTransform = Child(printer.gameObject, "Visuals").transform;
        printer.physicsTransfrom = Child(printer.gameObject, "Physics").transform;
        // The nozzle sits under Physics, 8 units above the printer, and Fall keeps each swirl
        // under the nozzle's x.
        printer.physicsTransfrom.localPosition = new Vector3(0, 8);
        printer.swirlNodeSpawnPoint = Child(printer.physicsTransfrom.gameObject, "Nozzle").transform;
        GameObject c = Child(root, "Cone");
        c.transform.position = new Vector3(0, -5);
        cone = c.AddComponent<IceCreamCone>();
        cone.m_rigidbody2D = c.AddComponent<Rigidbody2D>();
        cone.targetJoint = c.AddComponent<TargetJoint2D>();
        c.AddComponent<BoxCollider2D>().size = new Vector2(2, 1);
        cone.heightCheckStartPoint = Child(c, "HeightCheck").transform;
        // With the cone at y -5, the probe starts at -4.5, so the default layout rests the k-th
        // swirl at -4.5 + 0.4k.
        cone.heightCheckStartPoint.localPosition = new Vector3(0, 0.5f);
        cone.graphicsGroup = Child(c, "Graphics").transform;
        cone.multiBuddyRecolorR = cone.graphicsGroup.gameObject.AddComponent<ShaderMultiBuddyRecolorR>();
        cone.iceCreamMeltAnimator = cone.graphicsGroup.gameObject.AddComponent<Animator>();
        penalty = Child<BoxCollider2D>(c, "PenaltyArea");
        // A trigger area; Tip sends a trigger enter into it with a swirl's collider to tip the
        // cone.
        penalty.isTrigger = true;
        penalty.gameObject.AddComponent<IceCreamConePeneltyArea>();
        SwirlyCrocodile croc = Child<SwirlyCrocodile>(root, "Crocodile");
        croc.multiBuddyRecolorR = croc.gameObject.AddComponent<ShaderMultiBuddyRecolorR>();
        croc.crocodileAnimator = croc.gameObject.AddComponent<Animator>();
        croc.iceCreamSplashParticles = croc.gameObject.AddComponent<ParticleSystem>();
        croc.mouthSplashGameObjects = new[] { Child(croc.gameObject, "MouthSplash") };
        croc.gameObject.AddComponent<IceSwirlAnimationEvents>();
        SwirlyCrocodileCanvas canvas = Child<SwirlyCrocodileCanvas>(root, "CrocodileCanvas");
        canvas.googlyEyes = canvas.gameObject.AddComponent<GooglyEyes>();
        canvas.crocEyeTransform = Child(canvas.gameObject, "Eyes").transform;
        leaving = Child<BoxCollider2D>(root, "LeavingGameArea");
        leaving.gameObject.AddComponent<LeavingGameAreaTrigger>();
        root.SetActive(true);
    }

    // The physics: a swirl falls from the nozzle at 10 units a second and comes to rest on the cone if the
    // cone is under it (the cone follows its target joint), else it falls out of the game area.
    static void Fall()
    {
        if (IceSwirlManager.instance == null) return;
        // Swirls that are no longer active leave the set, so landed.Count only counts the pile
        // still on the cone.
        landed.RemoveWhere(n => !n.gameObject.activeInHierarchy);
        // The cone jumps to its joint's target each step, so a drag on the cone moves it at once.
        cone.transform.position = cone.targetJoint.target;
        foreach (IceSwirlNode n in UnityEngine.Object.FindObjectsOfType<IceSwirlNode>())
        {
            if (landed.Contains(n)) continue;
            Vector3 p = n.m_transform.position + Vector3.down * 0.2f;
            // Falling swirls track the nozzle's current x, not their own.
            p.x = IceSwirlPrinter.instance.swirlNodeSpawnPoint.position.x;
            // The next swirl to land rests at the layout point for the current pile size.
            Vector3 rest = cone.heightCheckStartPoint.position + (Vector3)layout(landed.Count);
            // A swirl above its rest point keeps falling; at or below it, it lands if within 1
            // unit sideways of the rest point, otherwise it is sent into the leaving area.
            if (p.y > rest.y) n.m_transform.position = p;
            else if (Mathf.Abs(p.x - rest.x) < 1f && landed.Add(n)) n.m_transform.position = rest;
            else Physics2D.SendTriggerEnter(leaving, n.GetComponent<Collider2D>());
        }
    }

    // The crocodile's close-mouth animation raises its event.
    static void Animate()
    {
        if (SwirlyCrocodile.instance == null || !SwirlyCrocodile.instance.crocodileAnimator.GetTriggerSet("CloseMouth")) return;
        // Resetting the trigger makes each CloseMouth raise HideIceSwirlCone once.
        SwirlyCrocodile.instance.crocodileAnimator.ResetTrigger("CloseMouth");
        SwirlyCrocodile.instance.GetComponent<IceSwirlAnimationEvents>().HideIceSwirlCone();
    }

    // Runs a level to the end of its count; the score it added.
    static int Level(Action duringCount = null)
    {
        int before = ScoreCounter.GetCount();
        // Up to 10 seconds for the count to start and 10 more for it to end.
        Assert.True(EngineLoop.RunUntil(() => manager.isPerformingScoreCount, 10f));
        duringCount?.Invoke();
        Assert.True(EngineLoop.RunUntil(() => !manager.isPerformingScoreCount, 10f));
        return ScoreCounter.GetCount() - before;
    }

    static void Tip() { Physics2D.SendTriggerEnter(penalty, UnityEngine.Object.FindObjectOfType<IceSwirlNode>().GetComponent<Collider2D>()); }

    [Fact]
    public void RoundScoresTheSwirlCaughtOnTheDraggedCone()
    {
        Start(6, 8, 6);
        // Six nodes caught on the unmoved cone score 6 plus a 15 bonus.
        Assert.Equal(6 + 15, Level());
        Assert.True(manager.isMachineActive);
        Vector2 at = Camera.main.WorldToScreenPoint(cone.transform.position);
        PointerEventData d = PointerEvents.PointerDown(cone.gameObject, PointerEvents.NewPointer(at));
        // Moving the pointer 400 pixels right keeps the cone more than a unit from the nozzle's x,
        // so the next level's swirls all fall out, score 0, and leave no nodes.
        PointerEvents.Drag(d, at + new Vector2(400, 0));
        Assert.Equal(0, Level());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<IceSwirlNode>());
        int score = ScoreCounter.GetCount();
        // The third level still scores 6 + 15 by the end.
        Assert.Equal(score + 6 + 15, RunToEnd());
        Assert.Empty(EngineLoop.Errors);
    }

    [Theory]
    [InlineData(22, 150)]
    [InlineData(26, 250)]
    public void HeightBonusFollowsTheTableAndStopsAtItsTop(int nodes, int bonus)
    {
        // 22 nodes earn 150 and 26 earn 250; the other two levels only finish the round.
        Start(nodes, 5, 5);
        Assert.Equal(nodes + bonus, Level());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void HeightProbeClimbsOnceAProbeAndCountsOnlyItsOwnHits()
    {
        // A column with a side by side pair at 1.6 and a swirl still falling fast at 2.0: the probe climbs five and stops under it.
        Start(9, 5, 5);
        // Rest heights: k 0 to 3 at 0, 0.4, 0.8 and 1.2; k 4 and 5 side by side at x -0.1 and 0.1,
        // y 1.6; k 6 to 8 at 2.0, 2.4 and 2.8 above the probe start.
        layout = k => k < 4 ? new Vector2(0, 0.4f * k) : k < 6 ? new Vector2(k == 4 ? -0.1f : 0.1f, 1.6f) : new Vector2(0, 0.4f * (k - 1));
        Assert.Equal(9 + 10, Level(() =>
        {
            // All nine swirls land within 3 seconds, before the probe runs.
            Assert.True(EngineLoop.RunUntil(() => landed.Count == 9, 3f));
            foreach (IceSwirlNode n in UnityEngine.Object.FindObjectsOfType<IceSwirlNode>())
                if (Mathf.Abs(n.m_transform.position.y - cone.heightCheckStartPoint.position.y - 2f) < 0.01f) n.m_rigidbody2D.velocity = Vector2.down * 5;
        }));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TippingOverDuringTheCountKeepsAQuarter()
    {
        Start(8, 6, 6);
        // Tip needs a swirl to exist, so the test waits up to 1 second for the first one.
        Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<IceSwirlNode>() != null, 1f));
        Tip();
        // Tipping before the count keeps the full 8 + 25.
        Assert.Equal(8 + 25, Level());
        // A tip during the count keeps a quarter of the node points with integer division: 6 / 4 =
        // 1, plus the full 15 bonus.
        Assert.Equal(6 / 4 + 15, Level(Tip));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheLastLevelIsPlayedToo()
    {
        Start(6, 8);
        Assert.Equal(6 + 15, Level());
        Assert.True(manager.isMachineActive);
        Assert.Equal(8 + 25, Level());
        // After the last of two levels the machine is off.
        Assert.False(manager.isMachineActive);
        Assert.Empty(EngineLoop.Errors);
    }
}
