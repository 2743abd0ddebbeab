/*
 * Plays memory-maze rounds: the map shows its holes, hides them, and the player clicks a route
 * from the start tile to the goal, then presses Go. Build fills every public AudioClip field of
 * the audio manager, gives the map generator a canvas with tile prefabs, and wires Go to call
 * MakeAttempt on the controller. LookAndWait records the start, goal and holes while they are
 * visible and waits until input opens with the holes hidden. Route is a breadth-first search over
 * the generated map that SafeRoute and HoleRoute build on, and Attempt clicks a route and presses
 * Go; the tests then check the flashed texts, the score and that a new map replaces the old one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Codes.Elnevan.IntVectors;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static MiniGameFrame;

public class CheeseChaserTests
{
    const string Scene = "MiniGame_CheeseChaser";

    /// <summary>
    /// A snapshot of what the map showed before the holes were hidden, taken by LookAndWait.
    /// </summary>
    class Seen { public Vector2i start, goal; public HashSet<Vector2i> holes; }

    /// <summary>
    /// Each prefab is registered under "CheeseChaser/". Tile prefabs also get Hole, Selected and
    /// Walked children, whose activeSelf the tests read as the tile's visible state.
    /// </summary>
    static RectTransform Prefab(string name, bool tile = false)
    {
        GameObject go = EngineLoop.NewPrefab("CheeseChaser/" + name);
        go.AddComponent<RectTransform>();
        if (tile)
        {
            CheeseChaserTile t = go.AddComponent<CheeseChaserTile>();
            t.hole = Child(go, "Hole");
            t.selected = Child(go, "Selected");
            t.walked = Child(go, "Walked");
        }
        return go.GetComponent<RectTransform>();
    }

    static void Build()
    {
        CheeseChaserGameController game = new GameObject("CheeseChaserGameController").AddComponent<CheeseChaserGameController>();
        CheeseChaserAudioManager audio = new GameObject("CheeseChaserAudioManager").AddComponent<CheeseChaserAudioManager>();
        // Reflection gives each public AudioClip field a half-second clip named after the field,
        // so there is no need to list the fields by hand.
        foreach (FieldInfo f in typeof(CheeseChaserAudioManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            f.SetValue(audio, AudioClip.Make(f.Name, 0.5f));

        GameObject canvas = new GameObject("GroundCanvas", typeof(RectTransform));
        CheeseChaserMapGen gen = canvas.AddComponent<CheeseChaserMapGen>();
        gen.groundCanvas = canvas.AddComponent<Canvas>();
        gen.gameAreaRect = (RectTransform)Child(canvas, "GameArea").transform;
        gen.guiTop = (RectTransform)Child(canvas, "GuiTop").transform;
        gen.guiTop.sizeDelta = new Vector2(1280, 120);
        gen.nonUIObjectsGrp = new GameObject("NonUIObjects").transform;
        gen.tileMapGroundPanelPrefab = Prefab("Panel");
        gen.rowPrefab = Prefab("Row");
        gen.tileGroundPrefab = Prefab("Tile", true);
        gen.tileStarPrefab = Prefab("Star");
        gen.tileStartPrefab = Prefab("Start");
        gen.tileGoalPrefab = Prefab("Goal");
        // A persistent listener is used, so clicking Go calls MakeAttempt on the controller.
        Child<Button>(canvas, "Go").onClick.AddPersistentListener(game, "MakeAttempt");
    }

    static void NewRound()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "cheese-" + Guid.NewGuid().ToString("N"));
        PlayerMemory.SetIAPPackageOwned(IAPPackage.Package1);
        StartRound(Scene, Build);
    }

    static Dictionary<Vector2i, CheeseChaserTile> Map() { return CheeseChaserMapGen.instance.generatedMap; }

    static Vector2i Marked(string marker)
    {
        // Finds the first tile with an active child whose name starts with the marker; First
        // throws if no tile shows it.
        return Map().First(p => p.Value.transform.Cast<Transform>().Any(c => c.name.StartsWith(marker) && c.gameObject.activeSelf)).Key;
    }

    // What the player sees while the map shows; then waits for it to hide.
    static Seen LookAndWait()
    {
        // Two frames let the map be generated and shown before it is read.
        EngineLoop.Step(2);
        Seen seen = new Seen { start = Marked("Start"), goal = Marked("Goal"), holes = new HashSet<Vector2i>(Map().Where(p => p.Value.hole.activeSelf).Select(p => p.Key)) };
        Assert.NotEmpty(seen.holes);
        // Input has to open within 5 seconds, and by then every hole must be hidden, so routes are
        // traced from what was seen.
        Assert.True(EngineLoop.RunUntil(() => CheeseChaserGameController.instance.inputEnabled, 5));
        Assert.DoesNotContain(Map().Values, t => t.hole.activeSelf);
        return seen;
    }

    /// <summary>
    /// Breadth-first search, so the path found is one of the shortest in steps. prev records each
    /// visited tile's predecessor and is seeded with from mapped to itself, which marks the start
    /// as visited. A neighbour, one step along either axis, is taken only if it is a map key, not
    /// yet visited, accepted by ok, and not in used.
    /// </summary>
    static List<Vector2i> Route(Vector2i from, Vector2i to, Func<Vector2i, bool> ok, ICollection<Vector2i> used = null)
    {
        var prev = new Dictionary<Vector2i, Vector2i> { [from] = from };
        var queue = new Queue<Vector2i>(new[] { from });
        while (queue.Count > 0)
        {
            Vector2i p = queue.Dequeue();
            if (p.Equals(to))
            {
                // The path is rebuilt by walking prev back to from and inserting at the front. A
                // clear walk from (0,0) to (0,2) gives [(0,0), (0,1), (0,2)]. If the goal is
                // unreachable, the method returns null.
                var path = new List<Vector2i> { p };
                while (!p.Equals(from)) path.Insert(0, p = prev[p]);
                return path;
            }
            foreach (Vector2i d in new[] { new Vector2i(1, 0), new Vector2i(-1, 0), new Vector2i(0, 1), new Vector2i(0, -1) })
            {
                Vector2i n = p + d;
                if (Map().ContainsKey(n) && !prev.ContainsKey(n) && ok(n) && (used == null || !used.Contains(n))) { prev[n] = p; queue.Enqueue(n); }
            }
        }
        return null;
    }

    static List<Vector2i> SafeRoute(Seen s) { return Route(s.start, s.goal, p => !s.holes.Contains(p)); }

    // Through a hole, then on to the goal.
    static List<Vector2i> HoleRoute(Seen s)
    {
        foreach (Vector2i hole in s.holes)
        {
            List<Vector2i> first = Route(s.start, hole, p => p.Equals(hole) || !s.holes.Contains(p));
            List<Vector2i> rest = first == null ? null : Route(hole, s.goal, p => true, first);
            if (rest != null) return first.Concat(rest.Skip(1)).ToList();
        }
        throw new InvalidOperationException("no route through a hole");
    }

    static void Attempt(List<Vector2i> route)
    {
        // Clicking the tiles in order and checking the selection count confirms that every click
        // was accepted as the next step.
        foreach (Vector2i p in route) PointerEvents.Click(Map()[p].gameObject);
        Assert.Equal(route.Count, CheeseChaserTile.tileList.Count);
        PointerEvents.Click(GameObject.Find("Go"));
    }

    static string[] Flashes() { return MiniGameUI.ScoresAndNotificationsGroup.GetComponentsInChildren<Text>().Select(t => t.text).ToArray(); }

    // The score reached, then the next level's map replaces this one.
    static void Cleared(int score)
    {
        // A tile is captured before waiting. Once the score is reached, that tile becoming null in
        // Unity's sense shows the map was destroyed and replaced within 2 seconds.
        CheeseChaserTile old = Map().Values.First();
        Assert.True(EngineLoop.RunUntil(() => ScoreCounter.GetCount() == score, 3));
        Assert.True(EngineLoop.RunUntil(() => old == null, 2));
    }

    [Fact]
    public void TheRouteTracedFromMemoryClearsTheLevelAtFirstAttempt()
    {
        NewRound();
        Seen seen = LookAndWait();
        Attempt(SafeRoute(seen));
        Assert.True(EngineLoop.RunUntil(() => Flashes().Contains("First attempt!"), 3));
        Cleared(100);
        LookAndWait();
        Assert.Equal(100, RunToEnd());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TracingStartsOnTheStartStepByStepAHoleCostsAnAttemptARouteOffTheGoalRewindsFree()
    {
        NewRound();
        EngineLoop.Step(2);
        // Clicking the start while the map is still shown must select nothing.
        PointerEvents.Click(Map()[Marked("Start")].gameObject);
        Seen seen = LookAndWait();
        Assert.Empty(CheeseChaserTile.tileList);
        // far is the third tile of the safe route, two steps from the start. It is rejected before
        // the start is chosen and again after, because it isn't next to the start.
        CheeseChaserTile start = Map()[seen.start], far = Map()[SafeRoute(seen)[2]];
        PointerEvents.Click(far.gameObject);
        PointerEvents.Click(start.gameObject);
        PointerEvents.Click(far.gameObject);
        Assert.Equal(new[] { start }, CheeseChaserTile.tileList);
        Assert.True(start.selected.activeSelf && !far.selected.activeSelf);
        // Go with a route that doesn't end on the goal only clears the selection and reopens input
        // within a second.
        PointerEvents.Click(GameObject.Find("Go"));
        Assert.True(EngineLoop.RunUntil(() => CheeseChaserTile.tileList.Count == 0 && CheeseChaserGameController.instance.inputEnabled, 1));
        Assert.False(start.selected.activeSelf);

        Attempt(HoleRoute(seen));
        Assert.True(EngineLoop.RunUntil(() => Flashes().Contains("Whoopsy daisy!"), 3));
        Assert.True(EngineLoop.RunUntil(() => CheeseChaserGameController.instance.inputEnabled, 4));
        Assert.DoesNotContain(Map().Values, t => t.hole.activeSelf || t.walked.activeSelf || t.selected.activeSelf);
        Attempt(SafeRoute(seen));
        // After one attempt through a hole, clearing the level is worth 75.
        Cleared(75);

        seen = LookAndWait();
        for (int i = 0; i < 3; i++)
        {
            Attempt(HoleRoute(seen));
            Assert.True(EngineLoop.RunUntil(() => CheeseChaserGameController.instance.inputEnabled, 6));
        }
        Attempt(SafeRoute(seen));
        // After three failed attempts, clearing the next level adds 50, taking the total from 75
        // to 125.
        Cleared(125);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void QuittingMidRoundEndsItWithoutTheAfterGameMusic()
    {
        NewRound();
        Assert.False(QuitPlaysAfterGameMusic());
    }
}
