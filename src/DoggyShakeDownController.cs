using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Singleton-style driver of the shake minigame. It routes drag input to the swipe analyzer and to
/// the current dog's shaker, and hands out the reward when a dog is done.
/// </summary>
public class DoggyShakeDownController : MiniGameController, IBeginDragHandler, IDragHandler, IEndDragHandler {

    static DoggyShakeDownController instance = null;
    public static DoggyShakeDownController Instance {
        get { return instance; }
    }


    public ParticleSystem confetti;
    GoodDoggy currentDoggy;
    RandomPool randomDoggyPool;

    // We'll make use of the standard analyzer to detect swipes
    SwipeAnalyzer swipeAnalyzer;
    /// <summary>
    /// Reads through the static instance, so it only works while a controller exists, between Awake
    /// and OnDestroy.
    /// </summary>
    public static SwipeAnalyzer SwipeAnalyzer {
        get { return instance.swipeAnalyzer; }
    }

    // Internal systems
    int activePointerId;
    bool isShaking = false;
    List<string> inputSamples;

    protected override void Awake() {
        base.Awake();
        instance = this;

        currentDoggy = GetComponentInChildren<GoodDoggy>();
        swipeAnalyzer = GetComponent<SwipeAnalyzer>();
        inputSamples = new List<string>();

        // Set after base.Awake so it overrides anything set there. StartGame passes it to the time
        // bar.
        gameDuration = 45; // Set total time in seconds for what is shown on the Time Bar
    }

    protected override void Start() {
        base.Start();
        
        // Subscribing to the global time out delegate.
        // TimeBar.timeoutEvent now "points" to the function HandleTimeoutEvent.
        TimeBar.timeoutEvent += HandleTimeoutEvent;
    }

    /// <summary>
    /// This method is called when the Time Bar reaches 0 in the above event invocation.
    /// In this case, if player was holding down the doggy, we stop listening to the input.
    /// </summary>
    public void HandleTimeoutEvent() {
        // Ends a drag still held at timeout with a null event, since no pointer event exists at
        // that moment.
        if (isShaking) {
            swipeAnalyzer.OnEndSwipe(null);
            currentDoggy.DoggyShaker.OnEndDrag(null);
            isShaking = false;
        }
    }

    public override void StartGame() {
        base.StartGame();
        
        TimeBar.StartCountDown(gameDuration); // Starts the count down

        // The pool is rebuilt at every game start, and LoadNewDoggy refills it whenever it runs
        // dry.
        randomDoggyPool = new RandomPool(4);

        // A dog found as a child in Awake is kept, and a new one is loaded only if none exists.
        if (currentDoggy == null) {
            LoadNewDoggy();
        }
    }


    #region Handling Player Inputs
    public void OnBeginDrag(PointerEventData eventData) {
        // First, check if the time has ran out.  Check will always be true unless the game has ended.
        // This one line prevents the player from interacting with the game if it has ended.
        // Neat eh?
        if (MiniGameController.Current.GameIsRunning()) {
            
            //We only track the pointer right before it presses the doge
            Debug.Log("Begin drag. Is shaking: " + isShaking);
            // Only one pointer drives the shake. Later touches are ignored until the tracked
            // pointer ends its drag.
            if (!isShaking && currentDoggy != null) {
                isShaking = true;
                activePointerId = eventData.pointerId;

                swipeAnalyzer.OnBeginSwipe(eventData);
                currentDoggy.DoggyShaker.OnBeginDrag(eventData);
            }
        }
    }

    public void OnDrag(PointerEventData eventData) {
        // First, check if the time has ran out.  Check will always be true unless the game has ended.
        // This one line prevents the player from interacting with the game if it has ended.
        // Neat eh?
        if (MiniGameController.Current.GameIsRunning()) {
            // Moves from any other pointer are dropped.
            if (isShaking && eventData.pointerId == activePointerId && currentDoggy != null) {
                swipeAnalyzer.OnSwipe(eventData);
                currentDoggy.DoggyShaker.OnDrag(eventData);
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        // First, check if the time has ran out.  Check will always be true unless the game has ended.
        // This one line prevents the player from interacting with the game if it has ended.
        // Neat eh?
        if (MiniGameController.Current.GameIsRunning()) {
            Debug.Log("End drag. Is shaking: " + isShaking);
            if (isShaking && eventData.pointerId == activePointerId) {
                swipeAnalyzer.OnEndSwipe(eventData);
                currentDoggy.DoggyShaker.OnEndDrag(eventData);
                isShaking = false;
            }
        }
    }
    #endregion

    public void LoadNewDoggy() {
        // refill our randomDoggyPool if its empty
        if (randomDoggyPool.IsEmpty()) {
            randomDoggyPool.Refill();
        }
        currentDoggy = GoodDoggy.Load(randomDoggyPool.GetRandomNumber());
    }

    public void OnCompletedShakingDog(float timeTaken) {
        // Rounds the time up, so 3.2 s scores 4.
        StartCoroutine(RewardRoutine(Mathf.CeilToInt(timeTaken)));
    }

    /// <summary>
    /// Score and confetti come at once, the hat follows after 1 s, and the dog leaves 1.5 s later.
    /// Disappear then loads the next dog.
    /// </summary>
    IEnumerator RewardRoutine(int score) {
        ScoreCounter.UpdateCounter(score);
        ScoreCounter.ShowMessageAndScoreAtPosition(Vector3.zero, "Good boy!", false, ScoreTextSize.XXL);
        PlayConfetti(true);
        yield return new WaitForSeconds(1.0f);
        currentDoggy.PutOnHat();
        yield return new WaitForSeconds(1.5f);
        currentDoggy.Disappear();
        PlayConfetti(false);
    }

    public void PlayConfetti(bool play) {
        if (play) {
            confetti.Play();
        }
        else {
            confetti.Stop();
        }
    }

    /// <summary>
    /// The time bar event is static, so the handler must be detached here or it would keep calling
    /// into a destroyed controller.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        instance = null;

        // Unsubscribing to the global time out delegate.
        TimeBar.timeoutEvent -= HandleTimeoutEvent;
    }
} // end class
