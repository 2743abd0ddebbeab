/*
 * Drives the hot-dog-eating mini-game frame by frame through a scripted engine loop. Start resets
 * the loop, gives the run its own temp data folder, registers a hot-dog prefab for each plate name
 * and starts the round with Build, which wires the camera, controller, sounds, spawner, eater and
 * jaw by hand. Build keeps the objects it makes in static fields, and FeedDog, Chew and Release
 * act on them, so every test calls Start first. A dog must be fed before it is chewed, and Release
 * waits for the eater to return to State.None before scores are read.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static MiniGameFrame;

public class HotDogEaterTests
{
    const string Scene = "MiniGame_HotDogEater";
    static readonly string[] Plates = { "Plate", "PlateBig", "PlateBigLight", "PlateYellow", "PlateSmallLight", "PlateSmallRed" };
    /// <summary>
    /// Replaced on every Build; tests share these statics, so they only hold the current round's
    /// objects after Start.
    /// </summary>
    static Eater eater;
    static Jaw jaw;
    static HotDogSpawner spawner;
    static Text[] digits;

    static void Start()
    {
        EngineLoop.Reset();
        // A new GUID-named folder each run means anything one test's round saves is not seen by
        // the next.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "hotdog-" + Guid.NewGuid().ToString("N"));
        // Every plate variant is registered before the round, and tests read hardToChew from
        // whichever dog arrives instead of assuming a plate.
        foreach (string p in Plates) Plate("HotDogEater/" + p);
        StartRound(Scene, Build);
    }

    // A dog whose bun splits into one piece on its first chew (a hard bun takes one more): two chews or three eat it.
    static void Plate(string path)
    {
        GameObject plate = EngineLoop.NewPrefab(path);
        HotDog dog = Child(plate, "HotDog").AddComponent<HotDog>();
        GameObject bun = Child(dog.gameObject, "Bun");
        HotDogPart part = bun.AddComponent<HotDogPart>();
        part.mHotDog = dog;
        // EndsWith("Big") is true for "PlateBig" alone of the six plates, since "PlateBigLight"
        // ends in "Light".
        part.hardToChew = path.EndsWith("Big");
        dog.mDragable = bun.AddComponent<Dragable>();
        dog.mDragable.mRigidbody = bun.AddComponent<Rigidbody2D>();
        GameObject piece = Child(bun, "Piece", false);
        piece.AddComponent<Rigidbody2D>();
        // The piece points back at the same dog, so what the bun splits into still belongs to it.
        piece.AddComponent<HotDogPart>().mHotDog = dog;
        // Only the bun is listed, and FeedDog presses mHotDogParts[0], so the bun must stay first.
        dog.mHotDogParts.Add(bun);
    }

    static void Build()
    {
        Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.orthographic = true;
        cam.transform.position = new Vector3(0, 0, -10);
        HotDogEaterGameController game = new GameObject("Controller").AddComponent<HotDogEaterGameController>();
        HotDogSounds sounds = new GameObject("Sounds").AddComponent<HotDogSounds>();
        sounds.source1 = sounds.gameObject.AddComponent<AudioSource>();
        // All three source fields point at one AudioSource.
        sounds.source2 = sounds.source3 = sounds.source1;
        // Each public AudioClip[] field gets a one-clip array named after the field, so a new
        // sound array needs no change here.
        foreach (FieldInfo f in typeof(HotDogSounds).GetFields())
            if (f.FieldType == typeof(AudioClip[])) f.SetValue(sounds, new[] { AudioClip.Make(f.Name, 1f) });
        game.spawner = spawner = new GameObject("Spawner").AddComponent<HotDogSpawner>();
        spawner.hotDogSounds = sounds;
        spawner.hotDogFolder = new GameObject("HotDogFolder").transform;
        spawner.inJawBox = new GameObject("InJawBox").AddComponent<BoxCollider2D>();
        // Spanning -1 to 1 on each axis at the origin, this box contains (0, 0.5), where FeedDog
        // drops the dog; the first test expects that dog to be inJaw.
        spawner.inJawBox.size = new Vector2(2, 2);
        GameObject e = new GameObject("Eater", typeof(RectTransform));
        spawner.eater = eater = e.AddComponent<Eater>();
        eater.spawner = spawner;
        eater.eaterAnimator = Child<Animator>(e, "Body");
        eater.lightAnimator = Child<Animator>(e, "Light");
        eater.timerAnimator = Child<Animator>(e, "Timer");
        eater.timerTransform = (RectTransform)eater.timerAnimator.transform;
        eater.particleAnimationEvents = e.AddComponent<ParticleAnimationEvents>();
        InstructionHandHD hand = eater.instructionHand = Child<InstructionHandHD>(e, "Hand");
        hand.ringObject = Child(e, "Ring", false);
        hand.arrowObject = Child(e, "Arrow", false);
        hand.dArrowObject = Child(e, "DArrow", false);
        hand.jawRingPos = Child(e, "JawRingPos");
        eater.counter = Child<FlipCounter>(e, "Counter");
        digits = new Text[2];
        for (int i = 0; i < 2; i++)
        {
            digits[i] = Child<Text>(eater.counter.gameObject, "Digit" + i);
            digits[i].gameObject.AddComponent<Animator>();
            digits[i].text = "0";
        }
        eater.counter.digits = digits;
        eater.eyes = Child<EaterEyes>(e, "Eyes");
        eater.eyes.eater = eater;
        eater.eyes.spawner = spawner;
        eater.eyes.eyes = eater.eyes.gameObject.AddComponent<GooglyEyes>();
        eater.jaw = jaw = new GameObject("Jaw").AddComponent<Jaw>();
        jaw.eater = eater;
        jaw.audioLib = sounds;
        jaw.jawTransform = jaw.transform;
        // Chew reads this position once and keeps its x, moving the jaw only vertically.
        jaw.transform.localPosition = HotDogValues.jawDownPosition;
        jaw.mRigidbody = jaw.gameObject.AddComponent<Rigidbody2D>();
        jaw.mJawBox = jaw.gameObject.AddComponent<BoxCollider2D>();
    }

    static Vector2 Screen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

    static PointerEventData Press(GameObject go)
    {
        // Pointer down and begin-drag both fire at the object's own screen point; the returned
        // data carries the drag through later Drag and EndDrag calls.
        PointerEventData data = PointerEvents.PointerDown(go, PointerEvents.NewPointer(Screen(go.transform.position)));
        return PointerEvents.BeginDrag(go, data);
    }

    // Drags the dog waiting on its plate into the mouth and lets go.
    static HotDog FeedDog()
    {
        // The exact x == 0 test waits, up to 2 seconds, for the spawner to set a dog down at the
        // centre.
        Assert.True(EngineLoop.RunUntil(() => spawner.currentHotDog != null && spawner.currentHotDog.transform.position.x == 0, 2f));
        HotDog dog = spawner.currentHotDog;
        PointerEventData d = Press(dog.mHotDogParts[0]);
        // A frame between each pointer event lets the game's update see press, move and release
        // separately.
        EngineLoop.Step(1);
        PointerEvents.Drag(d, Screen(new Vector3(0, 0.5f)));
        EngineLoop.Step(1);
        PointerEvents.EndDrag(d);
        EngineLoop.Step(2);
        return dog;
    }

    // Pulls the jaw through full chews (up past the down boundary, back below the re-arm line), holding it.
    static PointerEventData Chew(int chews, PointerEventData d = null)
    {
        Vector3 p = jaw.transform.position;
        // Passing d continues a drag that is still held, as SlowerEatingGivesSmallerBonus does to
        // pause between chews.
        if (d == null) d = Press(jaw.gameObject);
        for (int i = 0; i < chews; i++)
        {
            // Each chew is two drags with a frame after each; three chews make six drags and six
            // frames.
            PointerEvents.Drag(d, Screen(new Vector3(p.x, 0.5f)));
            EngineLoop.Step(1);
            PointerEvents.Drag(d, Screen(new Vector3(p.x, -0.6f)));
            EngineLoop.Step(1);
        }
        return d;
    }

    static void Release(PointerEventData d)
    {
        PointerEvents.EndDrag(d);
        // Up to 3 seconds for the eater to finish with the dog before the score is read.
        Assert.True(EngineLoop.RunUntil(() => eater.state == Eater.State.None, 3f));
    }

    [Fact]
    public void RoundEatsDogsForChewsAndTimeBonusThenShowsScore()
    {
        Start();
        HotDog dog = FeedDog();
        Assert.True(dog.inJaw);
        Assert.Equal(Eater.State.Chew, eater.state);
        // A hard bun needs one chew more: three instead of two.
        int chews = dog.GetComponentInChildren<HotDogPart>().hardToChew ? 3 : 2;
        Release(Chew(chews));
        // 5 a chew, and 50 for eating it at once.
        Assert.Equal(5 * chews + 50, ScoreCounter.GetCount());
        // dog == null uses Unity's equality, true once the eaten dog has been destroyed.
        Assert.Equal("1", digits[0].text);
        Assert.True(dog == null);
        HotDog next = FeedDog();
        Assert.NotSame(dog, next);
        int score = ScoreCounter.GetCount();
        // The second dog is fed but never chewed, so the score RunToEnd reports matches the score
        // already counted.
        Assert.Equal(score, RunToEnd());
        Assert.True(score > 0);
        Assert.Empty(EngineLoop.Errors);
    }

    /// <summary>
    /// A pause before the last chew cuts the 50 bonus: 1.5 seconds leaves 25, 4 seconds leaves 10;
    /// a hard bun at 1.5 seconds scores 5 * 3 + 25 = 40.
    /// </summary>
    [Theory]
    [InlineData(1.5f, 25)]
    [InlineData(4f, 10)]
    public void SlowerEatingGivesSmallerBonus(float seconds, int bonus)
    {
        Start();
        HotDog dog = FeedDog();
        int chews = dog.GetComponentInChildren<HotDogPart>().hardToChew ? 3 : 2;
        PointerEventData d = Chew(chews - 1);
        EngineLoop.Run(seconds);
        Release(Chew(1, d));
        Assert.Equal(5 * chews + bonus, ScoreCounter.GetCount());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void DogLetGoHalfChewedIsSpatOutWithoutBonus()
    {
        Start();
        FeedDog();
        // One chew scores 5; letting go leaves the eaten count at 0 and the eater holding no dog.
        Release(Chew(1));
        Assert.Equal(5, ScoreCounter.GetCount());
        Assert.Equal("0", digits[0].text);
        Assert.Null(eater.currentHotDog);
        // The spawner then has to offer a dog that is out of the jaw within 2 seconds.
        Assert.True(EngineLoop.RunUntil(() => spawner.currentHotDog != null && !spawner.currentHotDog.inJaw, 2f));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void JawLetGoWithoutDogTakesNoDragWhileItReturns()
    {
        Start();
        PointerEventData d = Chew(1);
        PointerEvents.EndDrag(d);
        EngineLoop.Step(1);
        // Releasing the jaw with no dog in it puts the eater in State.Burp.
        Assert.Equal(Eater.State.Burp, eater.state);
        Vector3 before = jaw.transform.position;
        d = Press(jaw.gameObject);
        // No Step follows this Drag, so the check below shows that the drag handler itself left
        // the jaw where it was.
        PointerEvents.Drag(d, Screen(before + Vector3.up));
        Assert.Equal(before, jaw.transform.position);
        Assert.Empty(EngineLoop.Errors);
    }
}
