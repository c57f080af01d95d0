using System;
using ExitGames.Client.Photon;

/// <summary>
/// A player's lifetime statistics. Serialized with PlayerInfo by JsonUtility, and read from the
/// player property "PlayerProfile" (a Hashtable keyed by these field names).
/// </summary>
[Serializable]
public class PlayerStatsProfile
{
    public string UserId;
    public int TotalKills;
    public int TotalDeaths;
    public int GamesWon;
    public int GamesLost;
    public int HighestKillStreak;
    public int MinutesPlayed;
    public int FlagCaptureTotal;

    public PlayerStatsProfile()
    {
    }

    /// <summary>
    /// Missing keys leave their statistic at 0.
    /// </summary>
    public PlayerStatsProfile(Hashtable profile)
    {
        UserId = profile["UserId"] as string;
        TotalKills = ReadInt(profile, "TotalKills");
        TotalDeaths = ReadInt(profile, "TotalDeaths");
        GamesWon = ReadInt(profile, "GamesWon");
        GamesLost = ReadInt(profile, "GamesLost");
        HighestKillStreak = ReadInt(profile, "HighestKillStreak");
        MinutesPlayed = ReadInt(profile, "MinutesPlayed");
        FlagCaptureTotal = ReadInt(profile, "FlagCaptureTotal");
    }

    private static int ReadInt(Hashtable profile, string key)
    {
        object value = profile[key];
        return value == null ? 0 : Convert.ToInt32(value);
    }
}
