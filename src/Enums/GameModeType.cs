namespace Enums
{
    /// <summary>
    /// Game modes; stored by name in the room property "GameMode" and by value in the saved lobby
    /// filters, so neither names nor values may change.
    /// </summary>
    public enum GameModeType
    {
        TimedMatch = 0
    }
}
