/// <summary>
/// Shared tuning values for the cheese-chasing mini-game's duration and scoring.
/// </summary>
public class CheeseChaserConstants {

    public static int gameDuration = 180; 
    public static int levelScore = 100; 
    public static int attemptScoreReduction = 25; 
    public static int starPoints = 50; 
}
