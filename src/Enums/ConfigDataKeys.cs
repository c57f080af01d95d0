namespace Enums
{
    /// <summary>
    /// Remote config keys; each name is a title data key, and all of them are fetched at login.
    /// </summary>
    public enum ConfigDataKeys
    {
        tracersLocalOnly,
        lobbyMaxPlayers,
        roomMatchLength,
        minimumStartingPlayers,
        lobbyInfoMessage,
        killBonusScore
    }
}
