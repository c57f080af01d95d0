/// <summary>
/// The game's scenes; each name is the scene's name as loaded.
/// </summary>
public enum GameScene
{
    Bootloader,
    Lobby,
    Matchmaking,
    KillSwitch
}
