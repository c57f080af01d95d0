namespace Enums
{
    /// <summary>
    /// Server script functions; each name is the function name sent to the server and parsed back
    /// from its reply, so every function the game runs must be listed.
    /// </summary>
    public enum CloudCodeFunctionNames
    {
        GetServerTime,
        PerformDLCValidation,
        ReportHacker,
        SendEmptyLobbyNotification,
        MatchEndReport
    }
}
