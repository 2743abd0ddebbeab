/*
 * Plays the basketball mini-game on the test engine loop. Build creates the camera, six named hoop
 * colliders, the board with its net animator, three balls and two hidden giraffes, and NewLaunch
 * resets the loop and starts a round with that scene. Throw flicks a ball up the screen with a
 * pointer swipe. Hits then feeds the ball contact events by collider name, and Goal and Miss chain
 * these into a scored or a missed shot that puts the ball back near its start. The tests read the
 * score, the multiplier, the bonus label and the giraffes' state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static MiniGameFrame;

public class BasketBallTests
{
    const string Scene = "MiniGame_BasketBall";

    static BBall[] balls;
    static BasketballBoard board;
    /// <summary>
    /// Keyed by the names used in Build; Hits looks colliders up here, so any other name throws
    /// KeyNotFoundException.
    /// </summary>
    static Dictionary<string, Collider> hoop;

    static void Build()
    {
        Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -15);

        hoop = new Dictionary<string, Collider>();
        foreach (string n in new[] { "GoalAreaEnter", "GoalAreaExit", "Ring", "Backboard", "Floor", "Stopboard" })
            hoop[n] = new GameObject(n).AddComponent<BoxCollider>();

        board = new GameObject("Board").AddComponent<BasketballBoard>();
        board.animator = board.gameObject.AddComponent<Animator>();
        board.netAnimator = Child<Animator>(board.gameObject, "Net");
        board.giraffes = new List<GameObject>();

        balls = new BBall[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject go = new GameObject("BasketBall" + (i + 1));
            // The balls sit side by side at x -1, 0 and 1, below and in front of the board.
            go.transform.position = new Vector3(i - 1, -4f, -7.5f);
            go.AddComponent<BoxCollider>();
            go.AddComponent<Rigidbody>().isKinematic = true;
            balls[i] = go.AddComponent<BBall>();
            balls[i].board = board;
        }
        // Each ball lists the other two and never itself.
        foreach (BBall b in balls) b.otherBalls = new List<BBall>(Array.FindAll(balls, o => o != b));

        for (int i = 0; i < 2; i++)
        {
            GameObject g = new GameObject("Giraffe" + i);
            g.transform.position = new Vector3(-6, 2, 0);
            // The giraffes start hidden and the board shows them as goals go in: the first after
            // two goals in the third test, and both by the fourth goal in the second test.
            g.SetActive(false);
            Giraffe giraffe = g.AddComponent<Giraffe>();
            giraffe.animator = g.AddComponent<Animator>();
            giraffe.balls = new List<BBall>(balls);
            giraffe.eyes = Child<GooglyEyes>(g, "Eyes");
            GooglyEyePupil pupil = Child<GooglyEyePupil>(giraffe.eyes.gameObject, "Pupil");
            pupil.eyeCenter = (RectTransform)Child(giraffe.eyes.gameObject, "Center").transform;
            ((RectTransform)pupil.transform).anchoredPosition = new Vector2(0, 20);
            giraffe.eyes.pupils = new[] { pupil };
            board.giraffes.Add(g);
        }

        BasketBallerAudioManager audio = new GameObject("BasketAudio").AddComponent<BasketBallerAudioManager>();
        audio.cheerSounds = new[] { AudioClip.Make("Cheer", 1f) };
        new GameObject("Controller").AddComponent<BasketBallGameController>();
    }

    static void NewLaunch()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "basket-" + Guid.NewGuid().ToString("N"));
        StartRound(Scene, Build);
    }

    // A flick up from the bottom of the screen, a frame between pointer moves.
    static void Throw(BBall b)
    {
        PointerEvents.Swipe(b.gameObject, new Vector2(640, 100), new Vector2(640, 500), 4, null, -1, 1);
        Assert.True(b.thrown);
    }

    static void Hits(BBall b, params string[] names)
    {
        foreach (string n in names)
            if (n.StartsWith("Goal")) Physics.SendTriggerEnter(b.GetComponent<Collider>(), hoop[n]);
            else Physics.SendCollisionEnter(b.GetComponent<Collider>(), hoop[n]);
        EngineLoop.Step(1);
    }

    // The ball drops through the net and rolls back to the stop board, ready to be taken again.
    static void Goal(BBall b, params string[] touched)
    {
        Hits(b, touched);
        Hits(b, "GoalAreaEnter", "GoalAreaExit", "Floor");
        // The ball is put back at its rest spot before it touches the stop board.
        b.transform.position = new Vector3(1, -4, -7.5f);
        Hits(b, "Stopboard");
    }

    static void Miss(BBall b)
    {
        Throw(b);
        Hits(b, "Backboard", "Floor");
        // Unlike Goal, a miss sends no Stopboard contact.
        b.transform.position = new Vector3(1, -4, -7.5f);
    }

    [Fact]
    public void ARoundScoresAFlickedGoalAndShowsTheScore()
    {
        NewLaunch();
        Throw(balls[0]);
        Goal(balls[0], "Ring", "Backboard");
        // A plain goal counts 2.
        Assert.Equal(2, ScoreCounter.GetCount());
        Assert.True(board.netAnimator.GetTriggerSet("Goal"));
        balls[0].transform.position = new Vector3(1, -6, -7.5f); // the scored ball rolls out of bounds
        EngineLoop.Step(1);
        // A scored ball leaving bounds does not break the combo.
        Assert.False(board.animator.GetTriggerSet("ComboBreak"));

        // Held still past the charge time, then let go without another drag: the ball is dropped, not thrown.
        PointerEventData held = PointerEvents.BeginDrag(balls[1].gameObject, PointerEvents.PointerDown(balls[1].gameObject, PointerEvents.NewPointer(new Vector2(640, 100))));
        EngineLoop.Run(0.5f);
        PointerEvents.EndDrag(held);
        Assert.False(balls[1].thrown);

        // Only the one goal counted in the whole round.
        Assert.Equal(2, RunToEnd());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void BonusesAndTheMultiplierAtThreeInARowArePaidAsTheBoardDecides()
    {
        NewLaunch();
        MiniGameUI ui = MiniGameUI.instance;
        // Cumulative scores: the four goals add 22, 12, 4 and 29, and each touches the colliders
        // listed for it below.
        int[] expected = { 22, 34, 38, 67 };
        string[][] touched = { new string[0], new[] { "Ring" }, new[] { "Ring", "Backboard" }, new[] { "Backboard" } };
        string[] bonus = { "No Rim!", "No Backboard!", "No Backboard!", "Full Team!" };
        for (int i = 0; i < 4; i++)
        {
            Throw(balls[0]);
            Goal(balls[0], touched[i]);
            Assert.Equal(expected[i], ScoreCounter.GetCount());
            Assert.Equal(bonus[i], ui.bonus.label.text);
        }
        Assert.Equal(ScoreMultiplier.x2, ScoreCounter.GetMultiplier());
        // After four goals, both giraffes are out, and one second later the first one has been
        // told to cheer.
        Assert.True(board.giraffes.TrueForAll(g => g.activeSelf));
        EngineLoop.Run(1f);
        Assert.Contains("Cheer", board.giraffes[0].GetComponent<Giraffe>().animator.TriggersSet);

        // A miss drops the multiplier back to x1.
        Miss(balls[0]);
        Assert.Equal(ScoreMultiplier.x1, ScoreCounter.GetMultiplier());

        // All three balls are in the air before any scores: the goals pay 2, 2 and then 4 at x2,
        // plus 25 for Rapid Fire!.
        foreach (BBall b in balls) Throw(b);
        foreach (BBall b in balls) Goal(b, "Backboard");
        Assert.Equal(67 + 2 + 2 + 4 + 25, ScoreCounter.GetCount());
        Assert.Equal("Rapid Fire!", ui.bonus.label.text);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ThreeMissesSendAGiraffeAwayAndItsEyesGoBackToTheHoop()
    {
        NewLaunch();
        // Two goals bring the first giraffe out.
        for (int i = 0; i < 2; i++) { Throw(balls[0]); Goal(balls[0], "Backboard"); }
        GameObject giraffe = board.giraffes[0];
        Assert.True(giraffe.activeSelf);

        Throw(balls[1]);
        // Ball 1 is dropped out of bounds instead of scoring; with the two misses below, that
        // makes three misses.
        balls[1].transform.position = new Vector3(0, -6, 0);
        EngineLoop.Run(2f);
        Transform pupil = giraffe.GetComponent<Giraffe>().eyes.pupils[0].transform;
        // Two seconds later the pupil has moved from (0, 20) to near x 0 and below y -15.
        Assert.InRange(((RectTransform)pupil).anchoredPosition.x, -1f, 1f);
        Assert.True(((RectTransform)pupil).anchoredPosition.y < -15f);

        Miss(balls[0]);
        Miss(balls[2]);
        // After the third miss the giraffe is leaving, and it is inactive within 3.5 seconds.
        Assert.True(giraffe.GetComponent<Giraffe>().isLeaving);
        EngineLoop.Run(3.5f);
        Assert.False(giraffe.activeSelf);
        Assert.Empty(EngineLoop.Errors);
    }
}
