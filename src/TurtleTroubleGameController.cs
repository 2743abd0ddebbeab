/*
 * Adds this mini game's round start to the shared MiniGameController. It starts the time bar,
 * resets the score multiplier and brings the rabbit into play.
 */
using UnityEngine;

public class TurtleTroubleGameController : MiniGameController
{
    #region Public list properties



    #endregion

    #region Private list Properties



    #endregion

    #region Editor Accessor Properties



    #endregion

    #region Private Variables

    public TurtleTroubleRabbit juneBug;

    #endregion

    #region Public methods



    #endregion

    #region Observers

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }



    #endregion

    #region Actions

    public override void StartGame()
    {
        base.StartGame();
        TimeBar.StartCountDown(gameDuration);
        ScoreCounter.SetMultiplier(ScoreMultiplier.x1, false, MessagePosition.Mid, 0f);
        // Time 0 places the rabbit at once. It only moves if its state is RECOVERING, as Awake
        // leaves it, and the game reports running.
        juneBug.PutRabbitBackIntoGame(0);
    }

    #endregion

    #region Debugging



    #endregion

    #region Setup & cleanup

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    #endregion

    #region Private methods



    #endregion
}
