using UnityEngine;

/// <summary>
/// Sets up the hot dog mini game; it changes global input and physics settings and puts them back
/// when destroyed.
/// </summary>
public class HotDogEaterGameController : MiniGameController {

    public HotDogSpawner spawner;
    /// <summary>
    /// Pairs of physics layers whose collisions are ignored during this game; 1 and 5 are the
    /// layers parts use when dropped or spat and when in the jaw.
    /// </summary>
    int[][] layers = new int[][]
    {
            new int[] { 0, 5 },
            new int[] { 1, 0 },
            new int[] { 1, 5 }
    };
    bool[] layerStates;
    bool multiTouchState;

    protected override void Awake()
    {
        base.Awake();

        gameDuration = 60;

        // hot dog game will freeze if multi touch is on, turn off for this mini game and back on when done
        if (Input.multiTouchEnabled)
        {
            Input.multiTouchEnabled = false;
            multiTouchState = true;
        }
        else
        {
            multiTouchState = false;
        }
        // ignores some layer collisions that messed up the functionality of the mini game, turns ignores back on when destroyed
        layerStates = new bool[layers.Length];
        for (int i = 0; i < layers.Length; i++)
        {
            int[] layer = layers[i];
            // The old ignore setting is saved first so OnDestroy can restore it rather than force
            // it off.
            layerStates[i] = Physics2D.GetIgnoreLayerCollision(layer[0], layer[1]);
            Physics2D.IgnoreLayerCollision(layer[0], layer[1]);
        }
    }
    public override void StartGame()
    {
        base.StartGame();
        TimeBar.StartCountDown(gameDuration);
        spawner.Initialize();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Input.multiTouchEnabled = multiTouchState;
        for (int i = 0; i < layerStates.Length; i++)
        {
            Physics2D.IgnoreLayerCollision(layers[i][0], layers[i][1], layerStates[i]);
        }
	}
}
