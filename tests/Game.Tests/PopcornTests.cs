/*
 * Drives the popcorn mini-game on the headless engine loop. Each round test resets the loop and
 * its data folder, registers the bag and kernel prefabs, then starts the round, whose scene is
 * built by Build: a camera plus a controller carrying the audio clips. Kernels are tapped with
 * simulated pointer-downs while the loop advances time. The tests check seed placement and bag
 * replacement, scoring, kernels moved out of the bag, and taps after the time bar stops. The last
 * test sets up a pair of googly eyes without the game and checks where the pupil points.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static MiniGameFrame;

public class PopcornTests
{
    const string Scene = "MiniGame_Popcorn";

    /// <summary>
    /// Gives each test a fresh loop and a data folder unique to this call, named from a GUID in N
    /// form (32 hex digits, no dashes).
    /// </summary>
    static void NewLaunch()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "popcorn-" + Guid.NewGuid().ToString("N"));
    }

    /// <summary>
    /// SetParent with false keeps local values, so the position and scale set next are relative to
    /// the parent, not the world.
    /// </summary>
    static GameObject Obj(string name, GameObject parent, Vector3 pos, Vector3 scale)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = pos;
        go.transform.localScale = scale;
        return go;
    }

    /// <summary>
    /// Registers a kernel prefab with a 2D body, a circle collider of radius 0.2 and the given
    /// type. Two such radii add up to 0.4, the spacing the first test checks between seed centres.
    /// </summary>
    static void Kernel(string path, PopcornType type)
    {
        GameObject go = EngineLoop.NewPrefab(path);
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>().radius = 0.2f;
        go.AddComponent<Popcorn>().type = type;
    }

    // The bag and kernel prefabs; the bag's seed area is 3 x 2.
    static void Prefabs()
    {
        GameObject bag = EngineLoop.NewPrefab("PopcornPopper/PopcornBag");
        PopcornContainer c = bag.AddComponent<PopcornContainer>();
        // A 3 x 2 area centred on the bag has half-extents 1.5 and 1. The first test allows seed
        // centres up to 1.3 and 0.8, which is one kernel radius (0.2) inside each edge.
        c.popcornSpawningArea = Obj("SpawningArea", bag, Vector3.zero, new Vector3(3, 2, 1)).AddComponent<SpawningArea>();
        GameObject inside = Obj("Inside", bag, Vector3.zero, new Vector3(4, 4, 1));
        c.insideAreaCollider = inside.AddComponent<PolygonCollider2D>();
        c.insideAreaCollider.isTrigger = true;
        c.popcornGroup = Obj("Popcorn", bag, Vector3.zero, Vector3.one).transform;
        GameObject monkey = Obj("Monkey", bag, new Vector3(0, 2, 0), Vector3.one);
        monkey.AddComponent<Animator>().AddBehaviour(ScriptableObject.CreateInstance<MonkeyNoseBehaviour>());
        PopcornMonkey m = monkey.AddComponent<PopcornMonkey>();
        m.noseRigidBody = monkey.AddComponent<Rigidbody2D>();
        m.noseCollider = monkey.AddComponent<CircleCollider2D>();
        m.eyes = Child<GooglyEyes>(monkey, "Eyes");
        Kernel("PopcornPopper/PopcornSeedLarge", PopcornType.Seed);
        // One seed prefab and four popped prefabs, PopcornLarge1 to PopcornLarge4.
        for (int i = 1; i <= 4; i++) Kernel("PopcornPopper/PopcornLarge" + i, PopcornType.Popped);
    }

    static void Build()
    {
        // Orthographic camera tagged MainCamera, the tag Unity's Camera.main looks up.
        Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
        cam.orthographic = true;
        cam.transform.position = new Vector3(0, 0, -10);
        cam.gameObject.tag = "MainCamera";
        // The controller stays inactive while its components and clips are attached. Activating it
        // last means its activation-time code already sees the clips set.
        GameObject go = new GameObject("Controller");
        go.SetActive(false);
        go.AddComponent<PopcornPopperGameController>();
        PopCornAudio audio = go.AddComponent<PopCornAudio>();
        audio.pops = new[] { AudioClip.Make("Pop1", 0.2f), AudioClip.Make("Pop2", 0.2f) };
        audio.popcornPouring = AudioClip.Make("Pour", 1f);
        audio.monkeyOut = new[] { AudioClip.Make("MonkeyOut", 1f) };
        go.SetActive(true);
    }

    static PopcornContainer Bag() { return PopcornPopperGameController.Instance.popcornContainer; }

    /// <summary>
    /// Returns active kernels of one type in FindObjectsOfType order. The tests index into the
    /// result without relying on which kernel comes first.
    /// </summary>
    static Popcorn[] Live(PopcornType type)
    {
        return UnityEngine.Object.FindObjectsOfType<Popcorn>().Where(p => p.gameObject.activeInHierarchy && p.type == type).ToArray();
    }

    /// <summary>
    /// The pointer-down is sent straight to the kernel's object; the screen point of zero plays no
    /// part in choosing it.
    /// </summary>
    static void Tap(Popcorn p) { PointerEvents.PointerDown(p.gameObject, PointerEvents.NewPointer(Vector2.zero)); }

    [Fact]
    public void RoundPopsSeedsBagAfterBagToTheScoreShown()
    {
        NewLaunch();
        Prefabs();
        StartRound(Scene, Build);
        PopcornContainer first = Bag();
        // 0.6 s gives the first bag time to fill; ten seeds are expected.
        EngineLoop.Run(0.6f);
        Popcorn[] seeds = Live(PopcornType.Seed);
        Assert.Equal(10, seeds.Length);
        // Every seed lies inside the area less one radius. No two seeds are closer than 0.4 on
        // both axes at once.
        foreach (Popcorn s in seeds)
        {
            Vector3 p = s.transform.position;
            Assert.True(Mathf.Abs(p.x) <= 1.3f && Mathf.Abs(p.y) <= 0.8f, "seed outside its area: " + p);
            Assert.All(seeds.Where(o => o != s), o => Assert.False(
                Mathf.Abs(o.transform.position.x - p.x) < 0.4f && Mathf.Abs(o.transform.position.y - p.y) < 0.4f));
        }

        // Nine taps land in one frame; after one step each has scored one point and left one
        // popped kernel.
        foreach (Popcorn s in seeds.Take(9)) Tap(s);
        EngineLoop.Step(1);
        Assert.Equal(9, ScoreCounter.GetCount());
        Assert.Equal(9, Live(PopcornType.Popped).Length);
        // With one seed still unpopped, two seconds pass and the bag is still the same object.
        EngineLoop.Run(2f);
        Assert.Same(first, Bag());

        // The tenth pop empties the bag. Within 2.2 s it is destroyed (Unity's == null) and a new
        // bag holds ten fresh seeds.
        Tap(seeds[9]);
        EngineLoop.Run(2.2f);
        Assert.True(first == null, "the full bag is gone");
        Assert.NotSame(first, Bag());
        Popcorn[] next = Live(PopcornType.Seed);
        Assert.Equal(10, next.Length);
        Tap(next[0]);
        Tap(next[1]);
        EngineLoop.Step(1);

        // 9 + 1 + 2 pops give the final score of 12.
        Assert.Equal(12, RunToEnd());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void KernelsOutsideTheBagSpillAndTapsStopAtTimeOut()
    {
        NewLaunch();
        Prefabs();
        StartRound(Scene, Build);
        EngineLoop.Run(0.6f);
        Popcorn[] seeds = Live(PopcornType.Seed);
        for (int i = 0; i < 3; i++) Tap(seeds[i]);
        // Two of the three popped kernels are moved away from the bag. One "Spill!" text appears,
        // and the score stays at the three pops.
        EngineLoop.Step(2);
        Popcorn[] kernels = Live(PopcornType.Popped);
        kernels[0].transform.position = new Vector3(4, -2, 0);
        kernels[1].transform.position = new Vector3(4, 4, 0);
        EngineLoop.Step(2);
        Text[] spills = UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text == "Spill!").ToArray();
        Assert.Single(spills);
        Assert.Equal(3, ScoreCounter.GetCount());

        // Runs until the time bar stops, for at most 100 s. A seed tapped afterwards neither
        // scores nor is destroyed.
        EngineLoop.RunUntil(() => !TimeBar.IsCountingDown(), 100f);
        Tap(seeds[5]);
        EngineLoop.Step(1);
        Assert.Equal(3, ScoreCounter.GetCount());
        Assert.True(seeds[5] != null);
        Assert.Equal(3, RunToEnd());
        Assert.Empty(EngineLoop.Errors);
    }

    // The monkey's googly eyes look at the closest target; hidden and shown again within the one-second hold, they
    // still turn to a target that has come closer.
    [Fact]
    public void EyesShownAgainStillTurnToTheClosestTarget()
    {
        // No popcorn prefabs here: a camera, an Eyes object whose one pupil starts 10 units above
        // centre, and two targets.
        NewLaunch();
        Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
        (cam.orthographic, cam.tag) = (true, "MainCamera");
        cam.transform.position = new Vector3(0, 0, -10);
        GameObject eyes = Child(null, "Eyes");
        GameObject pupil = Child(eyes, "Pupil");
        ((RectTransform)pupil.transform).anchoredPosition = new Vector2(0, 10);
        pupil.AddComponent<GooglyEyePupil>().eyeCenter = (RectTransform)eyes.transform;
        GooglyEyes googly = eyes.AddComponent<GooglyEyes>();
        googly.pupils = new[] { pupil.GetComponent<GooglyEyePupil>() };
        // A target is any object carrying GooglyEyeTarget, placed at a world position.
        GameObject Target(Vector3 at) { GameObject t = new GameObject("Target"); t.transform.position = at; t.AddComponent<GooglyEyeTarget>(); return t; }
        GameObject left = Target(new Vector3(-2, 0, 0));
        Target(new Vector3(4, 4, 0));
        googly.SetEyeBehaviour(EyeBehaviour.LookAtClosestEyeTarget);
        // (-2, 0) is 2 units away and (4, 4) about 5.66, so after 0.5 s the pupil has moved left
        // past -5.
        EngineLoop.Run(0.5f);
        Assert.True(pupil.transform.localPosition.x < -5f);

        // After the eyes are hidden and shown again, the left target moves to (-12, 0). That
        // leaves (4, 4) closest at about 5.66 against 12, so the pupil must end up right of 2.
        eyes.SetActive(false);
        eyes.SetActive(true);
        left.transform.position = new Vector3(-12, 0, 0);
        EngineLoop.Run(2f);
        Assert.True(pupil.transform.localPosition.x > 2f, "looks at " + pupil.transform.localPosition);
        Assert.Empty(EngineLoop.Errors);
    }
}
