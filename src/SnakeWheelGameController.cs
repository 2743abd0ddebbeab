/*
 * Runs the snake wheel mini-game as a chain of coroutines. StartGame resets the boards and seeds
 * the wheel; 3 seconds later BettingRoutine moves the camera to the betting area, waits out the
 * betting time, locks the bets and returns the camera. SpinWheelRoutine then spins the wheel.
 * FortuneWheel reports back through the static OnWheelStopped, which compares the result with bets
 * stored by SetPlayerSymbolBets and SetPlayerColorBet and starts the win or lose presentation.
 * EndResultPresentation resets the boards and begins the next betting round, up to three rounds,
 * and every static member goes through the one instance set in Awake.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class SnakeWheelGameController : MiniGameController
{
    private static SnakeWheelGameController instance = null;

    public RectTransform bettingAreaRectTransform;

    public BettingBoard playerBettingBoard;

    public BettingBoard chipPanel;

    public FortuneWheel fortuneWheel;
    public ParticleSystem confetti;


    public GameObject winEffect, loseEffect, blackOverlay;

    public AudioSource scoreCounterBell;

    public AudioSource music, excitementMusic;

    /// <summary>
    /// The symbols the player bet on; refilled by SetPlayerSymbolBets and cleared at the start of
    /// each round.
    /// </summary>
    List<string> playerBetSymbols;
    BetColor playerBetColor;

    float gameStartedAtTime;
    int roundsPlayed;
 
    protected override void Awake()
    {
        base.Awake();
        instance = this;
        // gameDuration is inherited from MiniGameController and handed to TimeBar in StartGame.
        gameDuration = 128;
    }

    protected override void Start()
    {
        base.Start();
    }

    public override void StartGame()
    {
        base.StartGame();

        TimeBar.StartCountDown(gameDuration);

        gameStartedAtTime = Time.time;
        roundsPlayed = 0;

        chipPanel.Init();
        PlayerBettingBoard.Init();

        // Seeds the wheel before any spin; SpinWheel depends on this.
        FortuneWheel.Instance.InitRandom();
        GamblingSnake.Enter();

        this.WaitAndThen(3f, () =>
        {
            StartCoroutine(BettingRoutine());
        });
    }

    IEnumerator BettingRoutine()
    {
        ClearPlayerBets();

        GamblingSnake.SayPlaceYourBets();

        yield return new WaitForSeconds(2.5f);

        bool hasMovedToBettingArea = false;

        // The callback sets the flag when the camera tween ends, and the loop below polls it each
        // frame, so the routine resumes only on arrival. With no camera manager the callback never
        // fires and the routine waits here.
        SnakeWheelCameraManager.GoToBettingArea(() => 
        {
            hasMovedToBettingArea = true;
        });

        while(!hasMovedToBettingArea)
        {
            yield return null;
        }

        FortuneWheel.Instance.ResetWheel();

        playerBettingBoard.AnimateLights("Flash");

        // Blocks until the betting time has run out.
        yield return StartCoroutine(WaitForBetsToBePlacedRoutine());

        // Locks the chips and color toggles so bets cannot change during the spin.
        chipPanel.LockAllChipsInPlace(true);
        chipPanel.LockColorToggles(true);

        playerBettingBoard.LockAllChipsInPlace(true);

        if (PlayersBettingBoardIsEmpty())
        {
            playerBettingBoard.AnimateLights("Unlit");
        }
        else
        {
            playerBettingBoard.AnimateLights("Lit");
        }

        // The spin starts only after the camera is back over the wheel.
        SnakeWheelCameraManager.GoToGameArea(() => 
        {
            StartCoroutine(SpinWheelRoutine());
        });
    }

    IEnumerator WaitForBetsToBePlacedRoutine()
    {
        float waitTime = GetBettingTime();
        
        bool playersBettingBoardIsFull = false;

        // Stops polling early once every slot has a symbol and a color is chosen; otherwise it
        // runs for the whole betting time.
        while (!playersBettingBoardIsFull && waitTime > 0)
        {
            yield return null;
            playersBettingBoardIsFull = PlayersBettingBoardIsFull();
            
            waitTime -= Time.deltaTime;
        }

        if(!PlayersBettingBoardIsEmpty())
        {
            playerBettingBoard.AnimateLights("Lit");
        }

        // Any time left is still waited out, so betting lasts the full GetBettingTime either way;
        // e.g. a board that is full after 4 s waits 6 s more.
        if (waitTime > 0f)
        {
            yield return new WaitForSeconds(waitTime);
        }
    }

    float GetBettingTime()
    {
        return 10f;
    }

    IEnumerator SpinWheelRoutine()
    {        
        PrintPlayerBet();

        yield return new WaitForSeconds(1f);

        GamblingSnake.SayLetsSpin();

        yield return new WaitForSeconds(1f);

        music.Stop();
        excitementMusic.Play();

        // The wheel coroutine runs on FortuneWheel and is not awaited here; the result arrives
        // later through OnWheelStopped.
        fortuneWheel.SpinWheel();

        yield return new WaitForSeconds(1.1f);
    }

    public static void OnWheelStopped(string winningSymbol, BetColor winningColor)
    {
        Debug.Log("RESULT: " + winningSymbol + " " + winningColor.ToString());

        instance.excitementMusic.Stop();
        AudioCollection.PlaySoundFromCollection("Cymbal", 0, 1f);

        bool symbolMatch = false;
        // Linear search of the bet symbols; one match is enough.
        for (int i = 0; i < instance.playerBetSymbols.Count; i++)
        {
            if (instance.playerBetSymbols[i] == winningSymbol)
            {
                symbolMatch = true;
                break;
            }
        }

        // A player with no color bet never matches, even if the wheel reports None.
        bool colorMatch = instance.playerBetColor != BetColor.None ? instance.playerBetColor == winningColor : false;

        // Being static, this starts the presentation coroutine on the instance.
        instance.StartCoroutine(instance.ResultPresentationRoutine(winningSymbol, symbolMatch, winningColor, colorMatch));
    }

    IEnumerator ResultPresentationRoutine(string winningSymbol, bool playerBetOnWinningSymbol, BetColor winningColor, bool playerBetOnWinningColor )
    {
        SnakeWheelCameraManager.ZoomOut();

        yield return new WaitForSeconds(1.0f);

        // Runs in parallel, so overlays are cleared and the next round begins 8.5 s later whether
        // or not this presentation has finished.
        StartCoroutine(EndResultPresentation());

        // A win on either the symbol or the color counts as a win.
        bool playerWon = playerBetOnWinningSymbol || playerBetOnWinningColor;

        playerBettingBoard.GreyOutLosingBets(winningSymbol, playerWon);

        blackOverlay.SetActive(true);

        float startTime = Time.time;

        BettingColor colorIndicator = playerBettingBoard.GetBettingColor(playerBetColor);
        // The multiplier shown on the color indicator, or "0" when no indicator is returned.
        string msg = colorIndicator == null ? "0" : colorIndicator.Value.ToString();

        if (playerWon)
        {
            confetti.Play();
            winEffect.SetActive(true);
            AudioCollection.PlaySoundFromCollection("Cheer", 0, 1f);
            AudioCollection.PlaySoundFromCollection("WinnerBell", 0, 1f);

            ScoreTicker scoreTicker = null;
            int score = 0;

            if (playerBetOnWinningSymbol)
            {
                playerBettingBoard.AnimateLights("Rotating");

                // A symbol win shows 50 in a ticker created in the win-sequence callback; the loop
                // waits until that callback has run and the ticker has finished counting.
                score = 50;
                playerBettingBoard.PlayWinSequenceForWinningBet(winningSymbol, 
                    () => 
                    {
                        scoreTicker = ScoreCounter.ShowScoreTickerAtPosition(Vector3.up * -.8f, score, true, ScoreTextSize.XXL, false);
                        scoreCounterBell.Play();
                    });

                while (scoreTicker == null || !scoreTicker.HasComletedTicking())
                {
                    yield return null;
                }
                scoreCounterBell.Stop();

                if (playerBetOnWinningColor)
                {
                    colorIndicator.BounceAndShowMessage("x" + msg,
                    () => 
                    {
                        // With a color match as well, the score becomes 50 times the color's Value
                        // and the counter gets only the part above 50, e.g. Value 3 shows 150 and
                        // adds 100.
                        score = 50 * colorIndicator.Value;

                        scoreTicker.scoreText.text = score.ToString();
                        scoreTicker.rectTransform.DOPunchScale(Vector3.one * .25f, .5f, 10, 1);

                        ScoreCounter.UpdateCounter(score - 50, false);

                        AudioCollection.PlaySoundFromCollection("KaChing", 0, 1f);
                    });

                    yield return new WaitForSeconds(3f);
                }
                else
                {
                  AudioCollection.PlaySoundFromCollection("KaChing", 0, 1f);
                }
                confetti.Stop();
            }
            else if (playerBetOnWinningColor)
            {
                playerBettingBoard.AnimateLights("EveryOther");
                colorIndicator.BounceAndShowMessage(msg, 
                    () => 
                    {
                        scoreCounterBell.Play();
                        // A color-only win scores the color's Value itself.
                        score = colorIndicator.Value;
                        scoreTicker = ScoreCounter.ShowScoreTickerAtPosition(Vector3.up * -.8f, score, true, ScoreTextSize.XXL, false);
                    });

                while (scoreTicker == null || !scoreTicker.HasComletedTicking())
                {
                    yield return null;
                }
                scoreCounterBell.Stop();
                yield return new WaitForSeconds(4f);
                confetti.Stop();
            }

            // Both win branches wait for their ticker to exist, so it is set by this point.
            scoreTicker.FadeAndDestroy();
        }
        else
        {
            playerBettingBoard.AnimateLights("Unlit");
            loseEffect.SetActive(true);

            AudioCollection.PlaySoundFromCollection("SadTrombone", 0, 1f);
            yield return new WaitForSeconds(.5f);

            // The indicator is hidden only when one was returned for the player's color.
            if (colorIndicator != null)
            {
                colorIndicator.Toggle(false);
                yield return new WaitForSeconds(.25f);
            }

            ScoreCounter.ShowMessageAtPosition(Vector3.up * -.8f, "0", false, true, ScoreTextSize.XXL);
        }

        Debug.Log("Vinstredovisning tid " + (Time.time - startTime));
    }

    IEnumerator EndResultPresentation()
    {
        yield return new WaitForSeconds(8.5f);

        roundsPlayed++;

        Debug.Log(roundsPlayed + " rounds took " + (Time.time - gameStartedAtTime) + " seconds");

        loseEffect.SetActive(false);
        winEffect.SetActive(false);
        blackOverlay.SetActive(false);

        playerBettingBoard.Reset();
        playerBettingBoard.AnimateLights("Unlit");

        chipPanel.Reset();

        // Only rounds one and two lead to another; after the third, nothing further starts here.
        if (roundsPlayed < 3)
        {
            music.Play();
            // DOFade(...).From() fades the music in from silence over 2 s.
            music.DOFade(0f, 2f).From();

            StartCoroutine(BettingRoutine());
        }
    }

    public static void SetPlayerSymbolBets(List<string> symbols)
    {
        if (instance != null)
        {
            // Creates the list on first use and otherwise replaces its contents, so each call
            // holds the full current selection.
            if (instance.playerBetSymbols == null)
            {
                instance.playerBetSymbols = new List<string>();
            }
            else
            {
                instance.playerBetSymbols.Clear();
            }

            instance.playerBetSymbols.AddRange(symbols);
        }
    }

    public static void SetPlayerColorBet(BetColor color, bool set)
    {
        if (instance != null)
        {
            // Setting replaces any earlier color; clearing affects only the color currently held,
            // so deselecting a different color leaves the bet in place.
            if (set)
            {
                instance.playerBetColor = color;
            }
            else
            {
                if (instance.playerBetColor == color)
                {
                    instance.playerBetColor = BetColor.None;
                }
            }
        }
    }

    bool PlayersBettingBoardIsFull()
    {
        int nrofPlayerSlots = BettingBoard.GetNrofPlayerSlots();
        // Full means one symbol per player slot plus a chosen color.
        bool lightsFull = nrofPlayerSlots == playerBetSymbols.Count ? true : false;

        return lightsFull && playerBetColor != BetColor.None;
    }

    bool PlayersBettingBoardIsEmpty()
    {
        // Empty needs both no symbols and no color.
        return playerBetSymbols.Count == 0 && playerBetColor == BetColor.None;
    }

    void ClearPlayerBets()
    {
        // Runs at the start of each BettingRoutine, so results are compared only with this round's
        // bets.
        if (playerBetSymbols == null)
        {
            playerBetSymbols = new List<string>();
        }
        else
        {
            playerBetSymbols.Clear();
        }

        playerBetColor = BetColor.None;
    }

    void PrintPlayerBet()
    {
        StringBuilder playerBetSB = new StringBuilder("Player bet on symbols: ");

        for (int i = 0; i < playerBetSymbols.Count; i++)
        {
            playerBetSB.Append(playerBetSymbols[i]);

            if (i < playerBetSymbols.Count - 1)
            {
                playerBetSB.Append(", ");
            }
        }

        playerBetSB.Append("\nPlayer bet on color: ");
        playerBetSB.Append(playerBetColor.ToString());

        Debug.Log(playerBetSB.ToString());
    }

    /// <summary>
    /// These static properties dereference the instance and throw if no controller exists.
    /// </summary>
    public static RectTransform BettingAreaRect { get { return instance.bettingAreaRectTransform; } }

    public static BettingBoard PlayerBettingBoard { get { return instance.playerBettingBoard; } }
    public static BettingBoard ChipPanel { get { return instance.chipPanel; } }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }
}
