/*
 * Drives a dog-shaking round: the player drags sideways, and swinging a dog's head past its limits
 * sprays saliva and scores. NewRound registers four dog prefabs and a splat prefab, then
 * StartRound runs Build, which adds the camera, the controller with its swipe analyser and
 * confetti, the screen slobber and the slime meter. In each dog, a TargetJoint2D drives a head
 * bone, and saliva sprays and faces switch while the dog is being shaken. HeadJoint takes the
 * place of physics by turning each dog's head from its joint target every frame. Grab starts a
 * drag at screen centre, MoveTo slides it sideways, and the tests check the score, the sprays, the
 * time-out and the hand-over to the next dog.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static MiniGameFrame;

public class DoggyShakeDownTests
{
    const string Scene = "MiniGame_DoggyShakeDown";

    // The physics engine's part: the IK joint swings the head bone towards its target, 20 degrees a unit from upright.
    class HeadJoint : MonoBehaviour
    {
        void Update()
        {
            foreach (DoggyShaker dog in FindObjectsOfType<DoggyShaker>())
                dog.mainBone.rotation = Quaternion.Euler(0, 0, 90 - dog.headIKJoint.target.x * 20);
        }
    }

    /// <summary>
    /// No position is set; the object stays at its parent's local origin or at the world origin.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    static void DogPrefab(int n)
    {
        GameObject dog = EngineLoop.NewPrefab("DoggyShakeDown/Dog" + n);
        GoodDoggy good = dog.AddComponent<GoodDoggy>();
        good.partyHats = Obj("PartyHats", dog).transform;
        Obj("Hat", good.partyHats.gameObject);
        // The party hats and the shaking face start hidden, so the tests can see the game switch
        // them on.
        good.partyHats.gameObject.SetActive(false);
        good.salivaSprays = new[] { Obj("Spray", dog).AddComponent<ParticleSystem>() };
        good.leftSideSalivaSprays = new[] { Obj("LeftSpray", dog).AddComponent<ParticleSystem>() };
        good.rightSideSalivaSprays = new[] { Obj("RightSpray", dog).AddComponent<ParticleSystem>() };
        good.enableWhenShaking = new[] { Obj("ShakingFace", dog) };
        good.disableWhenShaking = new[] { Obj("CalmFace", dog) };
        good.enableWhenShaking[0].SetActive(false);
        // playOnAwake is turned off on every spray, so isPlaying is true only once the game starts
        // one.
        foreach (ParticleSystem ps in dog.GetComponentsInChildren<ParticleSystem>(true)) { ParticleSystem.MainModule m = ps.main; m.playOnAwake = false; }

        GameObject head = Obj("Head", dog);
        head.AddComponent<Rigidbody2D>();
        // The head starts at 90 degrees and the joint target at x 0, the upright pose that
        // HeadJoint also produces for x 0.
        head.transform.rotation = Quaternion.Euler(0, 0, 90);
        TargetJoint2D joint = head.AddComponent<TargetJoint2D>();
        joint.target = new Vector2(0, 2);
        DoggyShaker shaker = dog.AddComponent<DoggyShaker>();
        shaker.mainBone = head.transform;
        shaker.headIKJoint = joint;
        shaker.forceAffectedRigids = new[] { head.GetComponent<Rigidbody2D>() };
    }

    static void Build()
    {
        Camera cam = Obj("Main Camera").AddComponent<Camera>();
        // The MainCamera tag is what Camera.main looks for.
        cam.tag = "MainCamera";
        cam.orthographic = true;
        cam.transform.position = new Vector3(0, 0, -10);
        GameObject game = Obj("DoggyShakeDownController");
        game.AddComponent<SwipeAnalyzer>();
        game.AddComponent<DoggyShakeDownController>().confetti = Obj("Confetti", game).AddComponent<ParticleSystem>();
        game.AddComponent<HeadJoint>();
        GameObject screen = Obj("ScreenSlobber");
        // The object is kept inactive while its fields are set. Components added to an inactive
        // object don't run Awake until it is activated, so they see screenDrip and salivaSea
        // already assigned.
        screen.SetActive(false);
        ScreenSlobber slobber = screen.AddComponent<ScreenSlobber>();
        slobber.screenDrip = Obj("ScreenDrip", screen).AddComponent<ParticleSystem>();
        slobber.salivaSea = Obj("SalivaSea", screen).transform;
        // SalivaSea starts at y -6, and the first test expects it back there after the round.
        slobber.salivaSea.localPosition = new Vector3(0, -6, 0);
        screen.SetActive(true);
        SlimeOMeter meter = Child<SlimeOMeter>(MiniGameUI.instance.gameObject, "SlimeOMeter");
        meter.slime = (RectTransform)Child(meter.gameObject, "Slime").transform;
    }

    static DoggyShakeDownController NewRound()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "doggy-" + Guid.NewGuid().ToString("N"));
        for (int i = 0; i < 4; i++) DogPrefab(i);
        EngineLoop.NewPrefab("DoggyShakeDown/SalivaSplat").AddComponent<SalivaSplat>();
        StartRound(Scene, Build);
        // A dog has to appear within 2 seconds; a further 1.2 seconds then pass before the round
        // is handed back.
        Assert.True(EngineLoop.RunUntil(() => Dog() != null, 2));
        EngineLoop.Run(1.2f);
        return DoggyShakeDownController.Instance;
    }

    static GoodDoggy Dog() { return UnityEngine.Object.FindObjectOfType<GoodDoggy>(); }

    static PointerEventData Grab()
    {
        // The drag starts at the screen centre (640, 360) on the controller's object, and one
        // frame lets it register.
        PointerEventData d = PointerEvents.BeginDrag(DoggyShakeDownController.Instance.gameObject, PointerEvents.NewPointer(new Vector2(640, 360)));
        EngineLoop.Step(1);
        return d;
    }

    // Moves the held pointer to the screen x in five frames.
    static void MoveTo(PointerEventData d, float x)
    {
        float from = d.position.x;
        for (int i = 1; i <= 5; i++)
        {
            // Each frame covers a fifth of the distance: from 640 to 900 the pointer visits 692,
            // 744, 796, 848 and 900.
            PointerEvents.Drag(d, new Vector2(Mathf.Lerp(from, x, i / 5f), 360));
            EngineLoop.Step(1);
        }
    }

    static string[] Flashes() { return MiniGameUI.ScoresAndNotificationsGroup.GetComponentsInChildren<Text>().Select(t => t.text).ToArray(); }

    [Fact]
    public void ShakingTheHeadPastItsLimitsSpraysSalivaForTenAPoint()
    {
        NewRound();
        GoodDoggy dog = Dog();
        PointerEventData d = Grab();
        Assert.True(dog.enableWhenShaking[0].activeSelf && !dog.disableWhenShaking[0].activeSelf);
        // Swinging right to 900 scores 10 and starts the right-side spray; the swing back to 380
        // scores another 10 with the left spray.
        MoveTo(d, 900);
        Assert.Equal(10, ScoreCounter.GetCount());
        Assert.True(dog.rightSideSalivaSprays[0].isPlaying);
        MoveTo(d, 380);
        Assert.Equal(20, ScoreCounter.GetCount());
        Assert.True(dog.leftSideSalivaSprays[0].isPlaying);
        Assert.Contains("10", Flashes());
        PointerEvents.EndDrag(d);
        Assert.True(dog.disableWhenShaking[0].activeSelf);

        Assert.Equal(20, RunToEnd());
        Assert.Equal(new Vector3(0, -6, 0), GameObject.Find("SalivaSea").transform.localPosition);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ASwingScoresOnceUntilTheHeadComesBackAndTheTimeOutLetsGoOfTheDog()
    {
        NewRound();
        PointerEventData d = Grab();
        MoveTo(d, 900);
        // Pushing further to 1000 while still past the limit adds nothing. Coming back to 830 and
        // out again scores a second time.
        MoveTo(d, 1000);
        Assert.Equal(10, ScoreCounter.GetCount());
        MoveTo(d, 830);
        MoveTo(d, 1000);
        Assert.Equal(20, ScoreCounter.GetCount());

        Assert.True(EngineLoop.RunUntil(() => !TimeBar.IsCountingDown(), 50));
        // After the time-out, the joint target is back at 0 and the spray has stopped, and later
        // swings score nothing.
        EngineLoop.Step(2);
        Assert.Equal(0, Dog().DoggyShaker.headIKJoint.target.x);
        Assert.False(Dog().salivaSprays[0].isEmitting);
        MoveTo(d, 640);
        MoveTo(d, 900);
        Assert.Equal(20, ScoreCounter.GetCount());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AShakenDogIsAGoodBoyScoringItsTimeRoundedUpAndTheNextDogComes()
    {
        DoggyShakeDownController game = NewRound();
        GoodDoggy first = Dog();
        Rigidbody2D firstHead = first.DoggyShaker.forceAffectedRigids[0];
        // 3.2 seconds scores 4, since the time is rounded up.
        game.OnCompletedShakingDog(3.2f);
        Assert.Equal(4, ScoreCounter.GetCount());
        Assert.Contains("Good boy!", Flashes());
        EngineLoop.Run(1.1f);
        Assert.True(first.partyHats.gameObject.activeSelf);
        // The finished dog must be gone and a new one present within 3 seconds.
        Assert.True(EngineLoop.RunUntil(() => first == null && Dog() != null, 3));
        EngineLoop.Run(1.5f);

        PointerEventData d = Grab();
        MoveTo(d, 900);
        // Shaking the new dog must leave the old head's rigidbody still, and the score goes on
        // from 4 to 24.
        Assert.Equal(Vector2.zero, firstHead.velocity);
        MoveTo(d, 380);
        Assert.Equal(24, ScoreCounter.GetCount());
        Assert.Empty(EngineLoop.Errors);
    }
}
