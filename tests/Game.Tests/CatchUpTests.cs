/*
 * Builds a hot-dog topping round in the simulated engine loop and checks how squirting onto the
 * passing wagons is scored. NewRound registers the wagon, order and topping-string prefabs, then
 * StartRound runs Build, which wires the controller, the chef's arms and bottle tips, the audio, a
 * table that catches spills, and one button per topping. Streams takes the place of particle
 * physics: each frame, for every arm whose "Pump_hold" bool is set, it casts a ray down from that
 * bottle's tip and sends OnParticleCollision to the collider it hits, either the leftmost wagon's
 * bun or the table below. Squirt holds the ordered buttons while the leftmost wagon crosses two x
 * positions, and the tests read the score, the multiplier and the flashed notification texts.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static MiniGameFrame;

public class CatchUpTests
{
    const string Scene = "MiniGame_CatchUp";
    /// <summary>
    /// Both bottle tips sit at (2, 4). The bun is 3 wide and centred on its wagon, so a stream
    /// lands on it only while the wagon's x is between 0.5 and 3.5. For example, at x 0.9 the bun
    /// spans -0.6 to 2.4, which covers x 2; otherwise the stream falls through to the table.
    /// </summary>
    const float TipX = 2f;

    // The physics engine's part: a held bottle's stream hits the first collider below its tip.
    class Streams : MonoBehaviour
    {
        public OctoChef chef;
        public GameObject[] particles;
        void Update()
        {
            // Index 0 is the ketchup arm and index 1 the mustard arm. This order has to match
            // bottleTips, particles and the button indices.
            Animator[] arms = { chef.ketchupArm, chef.mustardArm };
            for (int i = 0; i < 2; i++)
            {
                if (!arms[i].GetBool("Pump_hold")) continue;
                // A range of 20 reaches from the tips at y 4 down past the table at y -3, so a
                // stream always hits something.
                RaycastHit2D hit = Physics2D.Raycast(chef.bottleTips[i].position, Vector2.down, 20);
                // DontRequireReceiver keeps a hit collider that has no handler from raising an
                // error. The topping's particle object goes along as the message argument.
                if (hit.collider != null) hit.collider.gameObject.SendMessage("OnParticleCollision", particles[i], SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Parents with worldPositionStays false, so x and y are local to the parent; without a parent
    /// they are world coordinates.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static T Obj<T>(string name, GameObject parent = null, float x = 0, float y = 0) where T : Component { return Obj(name, parent, x, y).AddComponent<T>(); }

    static void Build()
    {
        CatchUpGameController game = Obj<CatchUpGameController>("CatchUpGameController");
        // Ketchup comes first and mustard second, and Streams shares this same array.
        game.toppingParticles = new[] { Obj("KetchupParticles"), Obj("MustardParticles") };
        game.thumbAnimator = game.gameObject.AddComponent<Animator>();
        OctoChef chef = Obj<OctoChef>("OctoChef");
        chef.ketchupArm = Obj<Animator>("KetchupArm", chef.gameObject);
        chef.mustardArm = Obj<Animator>("MustardArm", chef.gameObject);
        chef.spiceArm = Obj<Animator>("SpiceArm", chef.gameObject);
        chef.expression = Obj<Animator>("Face", chef.gameObject);
        // The tips have no parent, so they stay at world (2, 4) however the chef moves.
        chef.bottleTips = new[] { Obj("KetchupTip", null, TipX, 4).transform, Obj("MustardTip", null, TipX, 4).transform };
        Streams streams = Obj<Streams>("Particles physics");
        streams.chef = chef;
        streams.particles = game.toppingParticles;

        CatchUpAudioManager audio = Obj<CatchUpAudioManager>("CatchUpAudioManager");
        audio.happyOctoChef = new[] { AudioClip.Make("Happy", 1) };
        audio.disgruntledOctoChef = new[] { AudioClip.Make("Disgruntled", 1) };
        audio.squirtLoopAudios = new[] { Obj<AudioSource>("KetchupLoop", audio.gameObject), Obj<AudioSource>("MustardLoop", audio.gameObject) };

        // The table is 20 wide at y -3, wide enough to catch every stream that misses the bun; a
        // miss therefore reaches its listener as a spill.
        GameObject table = Obj("Table", null, 0, -3);
        table.AddComponent<BoxCollider2D>().size = new Vector2(20, 1);
        table.AddComponent<ToppingParticleCollisionListener>();
        CatchUpTable spill = table.AddComponent<CatchUpTable>();
        // There is one spill system per topping index. Because playOnAwake is off, isPlaying only
        // turns true when the game starts a spill, which the spill test checks.
        spill.spillParticles = new ParticleSystem[2];
        for (int i = 0; i < 2; i++)
        {
            spill.spillParticles[i] = Obj<ParticleSystem>("Spill" + i, table);
            ParticleSystem.MainModule main = spill.spillParticles[i].main;
            main.playOnAwake = false;
        }

        for (int i = 0; i < 2; i++)
        {
            // Each name is the enum name plus "Button", the same name that Button(i) looks up.
            ToppingButton button = Obj<ToppingButton>(((HotdogToppings)i).ToString() + "Button");
            button.topping = (HotdogToppings)i;
            Obj<SpriteRenderer>("Sprite", button.gameObject);
        }
    }

    static void Prefabs()
    {
        // The wagon starts at x -6, and the tests wait for its x to grow as it travels right.
        GameObject wagon = EngineLoop.NewPrefab("CatchUp/HotDogWagon");
        wagon.transform.position = new Vector3(-6, 0, 0);
        HotdogWagon hw = wagon.AddComponent<HotdogWagon>();
        GameObject bun = Obj("Hotdog", wagon);
        bun.AddComponent<BoxCollider2D>().size = new Vector2(3, 1);
        bun.AddComponent<ToppingParticleCollisionListener>();
        // Perfect markers at local x 0.6 and -0.6 are 1.2 apart, the minimum string length the
        // perfect test asks of every topping string.
        hw.perfectToppingStringStart = Obj("PerfectStart", wagon, 0.6f).transform;
        hw.perfectToppingStringEnd = Obj("PerfectEnd", wagon, -0.6f).transform;

        HotdogOrder order = EngineLoop.NewPrefab("CatchUp/HotdogOrder").AddComponent<HotdogOrder>();
        order.toppingMarkers = new[] { Obj("KetchupMarker", order.gameObject), Obj("MustardMarker", order.gameObject) };
        order.checks = new[] { Obj("KetchupCheck", order.gameObject), Obj("MustardCheck", order.gameObject) };
        order.text = Obj<Text>("Text", order.gameObject);

        foreach (string s in new[] { "Ketchup", "Mustard" })
        {
            GameObject str = EngineLoop.NewPrefab("CatchUp/" + s + "String");
            str.AddComponent<LineRenderer>();
            str.AddComponent<ToppingString>().toppingType = (HotdogToppings)Enum.Parse(typeof(HotdogToppings), s);
        }
    }

    /// <summary>
    /// Every round gets a new persistent data folder so saved progress can't leak between tests.
    /// The prefabs have to be registered before StartRound, which may instantiate them.
    /// </summary>
    static MiniGameUI NewRound()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "catchup-" + Guid.NewGuid().ToString("N"));
        Prefabs();
        return StartRound(Scene, Build);
    }

    static HotdogWagon Wagon()
    {
        // The table's listener has no HotdogWagon parent and drops out, leaving wagons only. The
        // smallest x is the wagon furthest behind, the one approaching the tip; First throws if
        // there is none.
        return UnityEngine.Object.FindObjectsOfType<ToppingParticleCollisionListener>().Select(l => l.GetComponentInParent<HotdogWagon>())
            .Where(w => w != null).OrderBy(w => w.transform.position.x).First();
    }

    static bool[] Ordered()
    {
        HotdogOrder order = UnityEngine.Object.FindObjectsOfType<HotdogOrder>().OrderBy(o => o.transform.position.x).First();
        // This gives one flag per topping index, true where that marker is shown on the leftmost
        // order.
        return order.toppingMarkers.Select(m => m.activeSelf).ToArray();
    }

    // Holds the given buttons from when the wagon's x reaches `from` until it reaches `to`.
    static void Squirt(bool[] toppings, float from, float to)
    {
        HotdogWagon wagon = Wagon();
        // Each wait fails the test if it takes longer than 20 seconds.
        Assert.True(EngineLoop.RunUntil(() => wagon.transform.position.x >= from, 20));
        var presses = new PointerEventData[2];
        // Each press is kept by index, so the matching pointer-up releases the same pointer.
        for (int i = 0; i < 2; i++) if (toppings[i]) presses[i] = PointerEvents.PointerDown(Button(i));
        Assert.True(EngineLoop.RunUntil(() => wagon.transform.position.x >= to, 20));
        for (int i = 0; i < 2; i++) if (toppings[i]) PointerEvents.PointerUp(Button(i), presses[i]);
    }

    static GameObject Button(int i) { return GameObject.Find(((HotdogToppings)i).ToString() + "Button"); }

    /// <summary>
    /// Every Text under the notifications group is read, so old flashes still shown count too.
    /// </summary>
    static string[] Flashes() { return MiniGameUI.ScoresAndNotificationsGroup.GetComponentsInChildren<Text>().Select(t => t.text).ToArray(); }

    [Fact]
    public void AnOrderSquirtedAcrossTheHotdogIsPerfectAndRaisesTheMultiplier()
    {
        NewRound();
        HotdogWagon wagon = Wagon();
        bool[] ordered = Ordered();
        // From 0.9 to 2.75 the bun covers x 2 the whole time, so every ordered stream lands on the
        // hot dog.
        Squirt(ordered, 0.9f, 2.75f);
        Assert.True(EngineLoop.RunUntil(() => Flashes().Contains("Perfect!"), 2));
        Assert.All(wagon.GetComponentsInChildren<ToppingString>(), s => Assert.True(s.GetLength() >= 1.2f));
        Assert.Equal(ScoreMultiplier.x2, ScoreCounter.GetMultiplier());
        EngineLoop.Run(2);
        // The expected score is 100 plus 20 for each ordered topping, with up to 4 less allowed.
        // With both toppings ordered that is 136 to 140.
        int ticks = 20 * ordered.Count(o => o);
        Assert.InRange(ScoreCounter.GetCount(), 100 + ticks - 4, 100 + ticks);

        // The final score shown must equal the counter's value.
        int shown = RunToEnd();
        Assert.Equal(ScoreCounter.GetCount(), shown);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheScoreStopsWithTheWagonWhenTheSquirtLastsPastTheScoring()
    {
        NewRound();
        // The hold lasts until x 3.2, past the span used by the perfect test. After the time bar
        // stops, two more seconds must not change the score.
        Squirt(Ordered(), 0.9f, 3.2f);
        EngineLoop.Run(2);
        int score = ScoreCounter.GetCount();
        Assert.True(score > 100);
        Assert.True(EngineLoop.RunUntil(() => !TimeBar.IsCountingDown(), 100));
        EngineLoop.Run(2);
        Assert.Equal(score, ScoreCounter.GetCount());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ASpillIsSloppyCostsFiftyASecondDeniesThePerfectAndItsParticlesRunOut()
    {
        NewRound();
        Squirt(Ordered(), 0.9f, 2.75f);
        // Once the next wagon is between -3 and 0, its bun reaches at most x 1.5, short of the tip
        // at x 2, so a ketchup press lands on the table.
        Assert.True(EngineLoop.RunUntil(() => Wagon().transform.position.x is >= -3f and < 0, 20));
        Assert.Equal(ScoreMultiplier.x2, ScoreCounter.GetMultiplier());
        int score = ScoreCounter.GetCount();

        CatchUpTable table = UnityEngine.Object.FindObjectOfType<CatchUpTable>();
        PointerEventData press = PointerEvents.PointerDown(Button(0));
        // Two frames are enough for the hit to flash "Sloppy!" and start ketchup's spill
        // particles.
        EngineLoop.Step(2);
        Assert.Contains("Sloppy!", Flashes());
        Assert.True(table.spillParticles[0].isPlaying);
        EngineLoop.Run(1);
        PointerEvents.PointerUp(Button(0), press);
        EngineLoop.Run(0.5f);
        // The press is held for about one second plus two frames, then half a second more runs, so
        // a spill rate of 50 a second gives a loss of 50 to 60.
        Assert.InRange(ScoreCounter.GetCount(), score - 60, score - 50);

        // After the spill, even a well-aimed order must get no "Perfect!", the multiplier must
        // fall back to x1, and the spill particles must have run out.
        Squirt(Ordered(), 0.9f, 2.75f);
        EngineLoop.Run(1);
        Assert.DoesNotContain("Perfect!", Flashes());
        Assert.Equal(ScoreMultiplier.x1, ScoreCounter.GetMultiplier());
        Assert.Equal(0, table.spillParticles[0].particleCount);
        Assert.Empty(EngineLoop.Errors);
    }
}
