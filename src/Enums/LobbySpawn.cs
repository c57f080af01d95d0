namespace Enums
{
    /// <summary>
    /// Where the local snail appears when the Lobby scene loads.
    /// </summary>
    public enum LobbySpawn
    {
        Starting,
        MatchmakingGate
    }
}
