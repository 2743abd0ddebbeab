/// <summary>
/// The screens of the start menu, as Lobby.SetSceneState switches between them.
/// </summary>
public enum StartSceneStates
{
    Start,
    AvatarName,
    AvatarCustomization,
    GameModeMenu,
    MultiplayerMenu
}
