/*
 * Plays the ice-block stacking mini-game with a scripted tap. Start registers the moving, built
 * and splinter block prefabs through Block, then starts the round with Build, which wires the
 * camera, audio, controller, spawner, camera controller and a two-digit counter. DropAt watches
 * the sliding block, taps on the frame before it reaches the wanted x, and reads the spawner's
 * private previousBlock by reflection to return the block just placed. Tests check the counter
 * text and colour, block widths and edges, the perfect-drop count and the score animator's
 * triggers.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static MiniGameFrame;

public class IceScraperTests
{
    static IceBlockSpawner spawner;
    static Text[] digits;
    static Animator scoreAnimator;

    static void Start()
    {
        EngineLoop.Reset();
        // Each run gets its own empty data folder, so what one round saves is not seen by another
        // test.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "ice-" + Guid.NewGuid().ToString("N"));
        Block<IceBlock>("IceScraper/IceBlock");
        Block<IceBlockBuilt>("IceScraper/IceBlockBuilt");
        IceBlockSplinter splinter = Block<IceBlockSplinter>("IceScraper/IceBlockSplinter");
        // Only the splinter gets a body; RoundStacksBlocksAndShowsScore reads its velocity.
        splinter.mRigidbody = splinter.gameObject.AddComponent<Rigidbody2D>();
        StartRound("MiniGame_IceScraper", Build);
    }

    /// <summary>
    /// Every block type goes through this one builder, so each gets a sprite child with a renderer
    /// and Left and Right side children.
    /// </summary>
    static T Block<T>(string path) where T : IceBlockBuilt
    {
        GameObject prefab = EngineLoop.NewPrefab(path);
        T block = prefab.AddComponent<T>();
        block.spriteObject = Child(prefab, "Sprite");
        block.spriteObject.AddComponent<SpriteRenderer>();
        block.LeftSide = Child(prefab, "Left");
        block.RightSide = Child(prefab, "Right");
        // Only the moving IceBlock has a suction animator.
        if (block is IceBlock moving) moving.suctionAnimator = Child<Animator>(prefab, "Suction");
        return block;
    }

    static void Build()
    {
        Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.orthographic = true;
        cam.transform.position = new Vector3(0, 0, -10);
        new GameObject("BlockFolder");
        IceScraperAudioManager audio = new GameObject("Audio").AddComponent<IceScraperAudioManager>();
        audio.destroyBlockSounds = new[] { AudioClip.Make("crack", 1f) };
        audio.iceCutSound = audio.backgroundLoop = AudioClip.Make("cut", 1f);
        IceScraperGameController game = new GameObject("Controller").AddComponent<IceScraperGameController>();
        game.spawner = spawner = new GameObject("Spawner").AddComponent<IceBlockSpawner>();
        // A single 200 by 106 sprite with its pivot at the corner.
        spawner.iceBlockSprites = new[] { Sprite.Create(new Texture2D(200, 106), new Rect(0, 0, 200, 106), Vector2.zero) };
        spawner.penguinAnimator = spawner.gameObject.AddComponent<Animator>();
        spawner.scoreAnimators = new[] { scoreAnimator = Child<Animator>(spawner.gameObject, "ScoreFx") };
        spawner.splitParticleSystem = Child<ParticleSystem>(spawner.gameObject, "Split");
        spawner.crackParticleSystem = Child<ParticleSystem>(spawner.gameObject, "Crack");
        spawner.normalColor = Color.white;
        // The colour checks compare the counter digits with these two values: white normally,
        // yellow at a best.
        spawner.highscoreColor = Color.yellow;
        spawner.cameraController = spawner.gameObject.AddComponent<IceCameraController>();
        spawner.cameraController.spawner = spawner;
        spawner.counter = Child<FlipCounter>(spawner.gameObject, "Counter");
        digits = new Text[2];
        for (int i = 0; i < 2; i++)
        {
            digits[i] = Child<Text>(spawner.counter.gameObject, "Digit" + i);
            digits[i].gameObject.AddComponent<Animator>();
            digits[i].text = "0";
        }
        spawner.counter.digits = digits;
    }

    // Taps when the sliding block will be at x on the next frame (its centre); returns the block built, or null on a miss.
    static IceBlockBuilt DropAt(float x)
    {
        IceBlock block = null;
        float last = float.NaN;
        Assert.True(EngineLoop.RunUntil(() =>
        {
            IceBlock b = UnityEngine.Object.FindObjectOfType<IceBlock>();
            // A different block instance means a new one has spawned, so tracking restarts and at
            // least two frames are needed before a tap.
            if (b == null || b != block) { block = b; last = float.NaN; return false; }
            float now = block.transform.position.x;
            // With a steady step each frame, the next x is about now + (now - last) = 2 * now -
            // last; last 0.40 and now 0.45 predict 0.50, within 0.017 of x = 0.5, so the tap
            // fires. now != last skips frames where it did not move.
            bool hit = now != last && !float.IsNaN(last) && Mathf.Abs(2 * now - last - x) < 0.017f;
            last = now;
            return hit;
        }, 10f));
        Input.SetMouseButtonDown(0);
        EngineLoop.Step(1);
        Input.SetMouseButtonUp(0);
        // The tapped block is gone one frame after the press.
        Assert.True(block == null);
        IceBlockBuilt top = (IceBlockBuilt)typeof(IceBlockSpawner).GetField("previousBlock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(spawner);
        // A top block below y -2.9 counts as a miss and gives null.
        return top.transform.position.y > -2.9f ? top : null;
    }

    static Color CounterColor { get { return digits[0].color; } }

    [Fact]
    public void RoundStacksBlocksAndShowsScore()
    {
        Start();
        IceBlockBuilt first = DropAt(0.5f);
        // Dropped half a unit right, the kept block is about 1.5 wide with its right edge at 1,
        // and the splinter starts at that edge, moving left.
        Assert.InRange(first.areaSize.x, 1.45f, 1.55f);
        Assert.Equal(1f, first.rectRightPos, 3);
        IceBlockSplinter splinter = UnityEngine.Object.FindObjectOfType<IceBlockSplinter>();
        Assert.Equal(first.rectRightPos, splinter.rectLeftPos, 3);
        Assert.True(splinter.mRigidbody.velocity.x < 0);
        DropAt(0.25f);
        DropAt(0.25f);
        Assert.Equal("3", digits[0].text);
        // Three blocks in a fresh run show the yellow highscore colour.
        Assert.Equal(Color.yellow, CounterColor);
        Assert.Equal(3, ScoreCounter.GetCount());
        Assert.Equal(3, RunToEnd());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void QuittingMidRoundEndsItWithoutTheAfterGameMusic()
    {
        Start();
        Assert.False(QuitPlaysAfterGameMusic());
    }

    [Fact]
    public void FivePerfectDropsGrowTheNextBlock()
    {
        Start();
        // A drop one unit right leaves a block about 1 wide; dropping at its own x five times
        // keeps that width and left edge.
        IceBlockBuilt narrow = DropAt(1f);
        Assert.InRange(narrow.areaSize.x, 0.95f, 1.05f);
        for (int i = 0; i < 5; i++)
        {
            IceBlockBuilt b = DropAt(narrow.transform.position.x);
            Assert.Equal(narrow.areaSize.x, b.areaSize.x);
            Assert.Equal(narrow.rectLeftPos, b.rectLeftPos, 4);
        }
        Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<IceBlock>() != null, 1f));
        // After those five perfect drops the next moving block is 1.75 times as wide, so a width
        // of 1 becomes 1.75, and the perfect count starts again at 0.
        Assert.Equal(narrow.areaSize.x * 1.75f, UnityEngine.Object.FindObjectOfType<IceBlock>().areaSize.x, 4);
        Assert.Equal(0, spawner.perfectCount);
        // One point for each of the six blocks placed.
        Assert.Equal(6, ScoreCounter.GetCount());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void MissLosesTheTowerAndANewBestIsCheered()
    {
        Start();
        DropAt(0f);
        DropAt(0f);
        // A drop at 2.3 misses: the counter shows 0 again in white, but the round score stays at
        // 2.
        Assert.Null(DropAt(2.3f));
        Assert.Equal("0", digits[0].text);
        Assert.Equal(Color.white, CounterColor);
        Assert.Equal(2, ScoreCounter.GetCount());
        EngineLoop.Run(1.5f);
        // 1.5 seconds later exactly one plain IceBlockBuilt is left; the type check leaves out the
        // subclasses.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<IceBlockBuilt>(), b => b.GetType() == typeof(IceBlockBuilt));
        DropAt(0f);
        DropAt(0f);
        Assert.Equal(Color.white, CounterColor);
        // Matching the earlier best of 2 neither turns the counter yellow nor plays the score
        // animation.
        Assert.Empty(scoreAnimator.TriggersSet);
        DropAt(0f);
        Assert.Equal("3", digits[0].text);
        Assert.Equal(Color.yellow, CounterColor);
        // A third block beats that best: the counter turns yellow and Play is triggered exactly
        // once.
        Assert.Equal(new[] { "Play" }, scoreAnimator.TriggersSet);
        Assert.Equal(5, ScoreCounter.GetCount());
        Assert.Empty(EngineLoop.Errors);
    }
}
