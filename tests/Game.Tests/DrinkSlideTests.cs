/*
 * Plays drink-slide rounds: the served glass is swiped up a table towards a walrus that drinks the
 * glasses that reach it, while crabs move along the table and a power-up may appear. Build
 * registers a power-up prefab of the given type at once and returns the scene builder that
 * StartRound runs. That builder keeps the root inactive until every reference is wired, and stores
 * the glasses, the walrus's drink zone, the crab and the table material in static fields for the
 * helpers and tests. Slide swipes whichever glass is served, and Arrive takes the place of physics
 * by placing a glass in the drink zone and sending trigger enter. The tests check scores, the
 * walrus's queue, re-served glasses, crab move intervals read by reflection, and how long
 * power-ups last.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class DrinkSlideTests
{
    const string Scene = "MiniGame_DrinkSlide";
    /// <summary>
    /// Each round's builder reassigns these fields, so they always refer to the latest round.
    /// </summary>
    static DrinkSlideGlass[] glasses;
    static BoxCollider walrusZone;
    static DrinkSlideCrab crab;
    static PhysicMaterial table;

    static void NewLaunch()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "drinkslide-" + Guid.NewGuid().ToString("N"));
        PlayerMemory.PlayerName = "Ada";
        PlayerMemory.SetIAPPackageOwned(IAPPackage.Package1); // as IAPManager does after a purchase
        EngineLoop.NewPrefab("DrinkSlide/DrinkGoalParticles");
    }

    /// <summary>
    /// Unlike the other files' helpers, this sets the world position after parenting, and it sets
    /// the active flag last.
    /// </summary>
    static Transform Obj(GameObject parent, string name, float x = 0, float y = 0, float z = 0, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.position = new Vector3(x, y, z);
        go.SetActive(active);
        return go.transform;
    }

    /// <summary>
    /// The power-up is a trigger with a rigidbody that ignores gravity, so a sliding glass can pick
    /// it up. Its 3-second effect time is what the power-up test's 1.5 and then 2 more seconds
    /// straddle.
    /// </summary>
    static GameObject PowerUpPrefab(DrinkSlidePowerUp.PowerUpType type)
    {
        GameObject prefab = EngineLoop.NewPrefab("DrinkSlide/PowerUp" + type);
        DrinkSlidePowerUp p = prefab.AddComponent<DrinkSlidePowerUp>();
        prefab.AddComponent<BoxCollider>().isTrigger = true;
        prefab.AddComponent<Rigidbody>().useGravity = false;
        p.powerUpType = type;
        p.pickupTime = 8f;
        p.powerUpTime = 3f;
        p.powerUpParticles = Obj(prefab, "Particles", active: false).gameObject.AddComponent<ParticleSystem>();
        return prefab;
    }

    static Action Build(DrinkSlidePowerUp.PowerUpType type = DrinkSlidePowerUp.PowerUpType.Friction)
    {
        GameObject powerUp = PowerUpPrefab(type);
        return () =>
        {
            GameObject root = new GameObject("DrinkSlide");
            root.SetActive(false);
            DrinkSlideAudioManager audio = root.AddComponent<DrinkSlideAudioManager>();
            // All three clip fields share one array with a single slot.
            audio.walrussSlurp = audio.walrussSlurpTwice = audio.glassBreak = new AudioClip[1];
            DrinkSlideGameController game = root.AddComponent<DrinkSlideGameController>();
            // The table collider shares this material. The tests expect 0.4 outside the Friction
            // power-up and the 0.05 of frictionAmount during it.
            game.tablePhysicalMat = table = new PhysicMaterial("Table") { dynamicFriction = 0.4f };
            game.frictionAmount = 0.05f;
            // The tests expect the crab's interval to be 1 at the start, 0.6 after one drink and
            // 0.3 after two, and to fall back to 0.6 when a glass is served again short of the
            // walrus.
            game.crabMoveIntervalNormal = 1f; game.crabMoveIntervalHarder = 0.6f; game.crabMoveIntervalHardest = 0.3f;
            game.crabMoveTime = 0.5f;
            game.particleSideWallColliders = new[] { Obj(root, "WallL", -3).gameObject.AddComponent<BoxCollider>(), Obj(root, "WallR", 3).gameObject.AddComponent<BoxCollider>() };
            Obj(root, "Table").gameObject.AddComponent<BoxCollider>().sharedMaterial = table;

            // The crab sits at z 5 with four stops at x ±1 and ±2.
            Transform c = Obj(root, "Crab", 0, 0, 5);
            crab = c.gameObject.AddComponent<DrinkSlideCrab>();
            crab.Right = Obj(root, "R", 1, 0, 5); crab.Left = Obj(root, "L", -1, 0, 5);
            crab.RightFar = Obj(root, "RF", 2, 0, 5); crab.LeftFar = Obj(root, "LF", -2, 0, 5);
            crab.freezeLayer = Obj(c.gameObject, "Freeze", active: false);
            crab.freezeExplosion = Obj(c.gameObject, "Explosion", active: false).gameObject.AddComponent<ParticleSystem>();
            crab.anim = c.gameObject.AddComponent<Animator>();
            game.crabArray = new[] { crab };

            Transform w = Obj(root, "Walrus", 0, 0, 10);
            DrinkSlideWalrus walrus = w.gameObject.AddComponent<DrinkSlideWalrus>();
            walrus.headBone = Obj(w.gameObject, "Head", 0, 2, 10);
            walrus.strawTarget = Obj(walrus.headBone.gameObject, "Straw", 0, 1, 9);
            walrus.animBody = w.gameObject.AddComponent<Animator>();
            walrus.animMouth = walrus.headBone.gameObject.AddComponent<Animator>();
            walrus.mouthIdle = Obj(w.gameObject, "MouthIdle"); walrus.mouthDrinking = Obj(w.gameObject, "MouthDrinking", active: false);
            walrus.lArmUpper = Obj(w.gameObject, "LU"); walrus.lArmLower = Obj(w.gameObject, "LL");
            walrus.rArmUpper = Obj(w.gameObject, "RU"); walrus.rArmLower = Obj(w.gameObject, "RL");
            // The drink zone is a trigger at z 9.5 in front of the walrus, where Arrive places
            // glasses.
            walrusZone = Obj(w.gameObject, "DrinkZone", 0, 0, 9.5f).gameObject.AddComponent<BoxCollider>();
            walrusZone.isTrigger = true;

            Transform spots = Obj(root, "PowerUps");
            DrinkSlidePowerUps powerUps = spots.gameObject.AddComponent<DrinkSlidePowerUps>();
            powerUps.powerUpTypes = new[] { powerUp };
            powerUps.powerUpInterval = 60f;
            // The only power-up spot, at (0, 1, 4).
            Obj(spots.gameObject, "Spot", 0, 1, 4);

            glasses = new DrinkSlideGlass[3];
            for (int i = 0; i < 3; i++)
            {
                // All three glasses start at (0, 0.5, 0), the exact position Served uses to find
                // the glass in play.
                Transform g = Obj(root, "Glass" + i, 0, 0.5f, 0);
                g.gameObject.tag = "DrinkSlideGlass";
                g.gameObject.AddComponent<Rigidbody>();
                g.gameObject.AddComponent<BoxCollider>();
                glasses[i] = g.gameObject.AddComponent<DrinkSlideGlass>();
                glasses[i].liquid = Obj(g.gameObject, "Liquid", 0, 0.5f, 0);
                glasses[i].strawTarget = Obj(g.gameObject, "Straw", 0, 1, 0);
                glasses[i].slideForce = 0.05f;
            }
            root.SetActive(true);
        };
    }

    /// <summary>
    /// Single throws unless exactly one active glass is at the serving spot.
    /// </summary>
    static DrinkSlideGlass Served() { return glasses.Single(g => g.gameObject.activeSelf && g.transform.position == new Vector3(0, 0.5f, 0)); }

    // The player pulls the served glass back down the screen and lets go; the test plays the physics up to the walrus.
    static DrinkSlideGlass Slide(float pullY = 200f, bool toWalrus = true)
    {
        DrinkSlideGlass glass = Served();
        // The default swipe pulls 200 pixels down and 20 right. A negative pullY swipes upward
        // instead, which the queue test expects to leave the glass served.
        PointerEvents.Swipe(glass.gameObject, new Vector2(500, 400), new Vector2(520, 400 - pullY));
        EngineLoop.Step(1);
        // A glass moving forward in z after one frame is sent straight to the walrus unless
        // toWalrus is false.
        if (toWalrus && glass.GetComponent<Rigidbody>().velocity.z > 0) Arrive(glass);
        return glass;
    }

    static void Arrive(DrinkSlideGlass glass)
    {
        glass.transform.position = new Vector3(0.5f, 0.5f, 9.5f);
        Physics.SendTriggerEnter(walrusZone, glass.GetComponent<Collider>());
    }

    [Fact]
    public void ARoundScoresEachGlassTheWalrusDrinks()
    {
        NewLaunch();
        MiniGameFrame.StartRound(Scene, Build());
        DrinkSlideGlass first = Slide(toWalrus: false);
        // The default swipe must launch the glass at (-1, 0, 10).
        Assert.Equal(new Vector3(-1f, 0, 10f), first.GetComponent<Rigidbody>().velocity);
        Arrive(first);
        Assert.NotSame(first, Served());
        Assert.Contains(first, DrinkSlideWalrus.instance.drinksToDrink);
        EngineLoop.Run(2f);
        Assert.False(first.gameObject.activeSelf);
        Assert.Equal(50, ScoreCounter.GetCount());
        // The single drunk glass is worth 50, and the same 50 is the score shown at the end.
        Assert.Equal(50, MiniGameFrame.RunToEnd());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void QuittingMidRoundEndsItWithoutTheAfterGameMusic()
    {
        NewLaunch();
        MiniGameFrame.StartRound(Scene, Build());
        Assert.False(MiniGameFrame.QuitPlaysAfterGameMusic());
    }

    [Fact]
    public void GlassesQueueAtTheWalrusOnlyDrunkOnesScoreAndAllAreServedAgain()
    {
        NewLaunch();
        MiniGameFrame.StartRound(Scene, Build());
        DrinkSlideGlass pushed = Slide(pullY: -100f);
        Assert.Same(pushed, Served());
        DrinkSlideGlass a = Slide(), b = Slide(), lost = Slide(toWalrus: false);
        Assert.Equal(new[] { a, b }, DrinkSlideWalrus.instance.drinksToDrink);
        // With two glasses queued and the third still sliding, no glass is waiting to be served.
        Assert.True(DrinkSlideGameController.instance.drinks.IsEmpty);
        // Moving the lost glass off the table to (4, -2, 3) must get it served again within two
        // frames.
        lost.transform.position = new Vector3(4, -2, 3);
        EngineLoop.Step(2);
        Assert.Same(lost, Served());
        EngineLoop.Run(3.5f);
        // Both queued glasses are drunk and hidden after 3.5 seconds, at 50 each.
        Assert.Equal(100, ScoreCounter.GetCount());
        Assert.Empty(DrinkSlideWalrus.instance.drinksToDrink);
        Assert.All(new[] { a, b }, g => Assert.False(g.gameObject.activeSelf));
        Slide();
        EngineLoop.Step(2);
        // A drunk glass comes back full, with liquid scale y 1.
        Assert.Equal(1f, Served().GetLiquid().localScale.y);
        Assert.Empty(EngineLoop.Errors);
    }

    /// <summary>
    /// Reads the private moveInterval field by reflection; if that field is renamed, GetField
    /// returns null and this throws.
    /// </summary>
    static float CrabInterval() { return (float)typeof(DrinkSlideCrab).GetField("moveInterval", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(crab); }

    [Fact]
    public void AGlassAtRestShortOfTheWalrusIsServedAgainAndTheCrabsFollowEachGlass()
    {
        NewLaunch();
        MiniGameFrame.StartRound(Scene, Build());
        Assert.Equal(1f, CrabInterval());
        Slide();
        Assert.Equal(0.6f, CrabInterval());
        Slide();
        Assert.Equal(0.3f, CrabInterval());
        DrinkSlideGlass weak = Slide(toWalrus: false);
        Assert.True(DrinkSlideGameController.instance.drinks.IsEmpty);
        // With its velocity zeroed the glass is at rest short of the walrus. It must be served
        // again, score nothing, and bring the crab's interval from 0.3 back to 0.6.
        weak.GetComponent<Rigidbody>().velocity = Vector3.zero; // the table's friction stopped it short of the walrus
        EngineLoop.Step(2);
        Assert.Same(weak, Served());
        Assert.Equal(0, ScoreCounter.GetCount());
        Assert.Equal(0.6f, CrabInterval());
        Assert.Empty(EngineLoop.Errors);
    }

    [Theory]
    [InlineData(DrinkSlidePowerUp.PowerUpType.Friction)]
    [InlineData(DrinkSlidePowerUp.PowerUpType.Stop)]
    public void PowerUpsChangeTheTableOrTheCrabsForTheirTimeOnly(DrinkSlidePowerUp.PowerUpType type)
    {
        NewLaunch();
        MiniGameFrame.StartRound(Scene, Build(type));
        // A power-up has to appear within 6 seconds.
        Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<DrinkSlidePowerUp>() != null, 6f));
        Slide(); // a glass drunk: the crabs move faster, and still do once the power-up is over
        DrinkSlideGlass glass = Slide(toWalrus: false);
        // The second glass picks the power-up up through its trigger.
        Physics.SendTriggerEnter(UnityEngine.Object.FindObjectOfType<DrinkSlidePowerUp>().GetComponent<Collider>(), glass.GetComponent<Collider>());
        EngineLoop.Step(1);
        Vector3 crabAt = crab.transform.position;
        EngineLoop.Run(1.5f);
        bool stop = type == DrinkSlidePowerUp.PowerUpType.Stop;
        // After 1.5 seconds of the 3-second effect, Friction has dropped the table to 0.05, while
        // Stop leaves 0.4 and freezes the crab where it stood; either way the pickup object is
        // gone.
        Assert.Equal(stop ? 0.4f : 0.05f, table.dynamicFriction);
        Assert.Equal(stop, crab.freezeLayer.gameObject.activeSelf);
        if (stop) Assert.Equal(crabAt, crab.transform.position);
        Assert.Null(UnityEngine.Object.FindObjectOfType<DrinkSlidePowerUp>());
        // Two more seconds take the time past 3 seconds, so the table and the crab are back to
        // normal, but the faster interval earned by the drink stays at 0.6.
        EngineLoop.Run(2f);
        Assert.Equal(0.4f, table.dynamicFriction);
        Assert.False(crab.freezeLayer.gameObject.activeSelf);
        Assert.Equal(0.6f, CrabInterval());
        Assert.Empty(EngineLoop.Errors);
    }
}
