/// <summary>
/// Names of the scenes the app loads. The Lobby lives in the start menu scene.
/// </summary>
public static class Scenes
{
    public const string Start = "Start";
    public const string Lobby = Start;
    public const string GameSelection = "GameSelection";
}
