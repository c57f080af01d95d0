namespace Assets.Scripts.Common.Enums
{
    /// <summary>
    /// Team colours in team id order: team 0 is Red, team 1 Blue. Neutral marks what belongs to no
    /// team, such as shared spawn points.
    /// </summary>
    public enum TeamColors
    {
        Red,
        Blue,
        Neutral
    }
}
