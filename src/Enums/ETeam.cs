namespace Enums
{
    /// <summary>
    /// Team ids as ints: Red is team 0, Blue team 1; None (no winning team) has the value of
    /// TeamNumbers.None.
    /// </summary>
    public enum ETeam
    {
        None = -1,
        Red = 0,
        Blue = 1
    }
}
