/// <summary>
/// Writes the player's game events (battles, lobby, matchmaking) to the network backend.
/// </summary>
public interface INetworkUserEventProxy
{
    void LogBattleStarted();
    void LogBattleEnded();
    void LogLobbyJoined();
    void LogMatchmakingJoined();
}
