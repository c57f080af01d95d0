namespace Enums
{
    /// <summary>
    /// A match result by team: a team's value is its team id, None is a draw and Spectator means
    /// no team (no game mode, or a player outside the match).
    /// </summary>
    public enum TeamNumbers
    {
        None = -1,
        TeamOne = 0,
        TeamTwo = 1,
        Spectator = 100
    }
}
