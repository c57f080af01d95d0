namespace Enums
{
    /// <summary>
    /// Player statistics; each name is the backend's statistic name.
    /// </summary>
    public enum UserStat
    {
        totalKills,
        totalDeaths,
        gamesWon,
        gamesLost,
        highestKillStreak,
        minutesPlayed
    }
}
