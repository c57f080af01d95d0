using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

/// <summary>
/// Conversions from PlayFab's models to the game's types.
/// </summary>
public static class PlayFabUtils
{
    /// <summary>
    /// Keys the statistics by Enums.UserStat, matching the statistic name to the enum name.
    /// Statistics the game does not know are left out.
    /// </summary>
    public static Dictionary<Enums.UserStat, int> MakePlayfabUserStatsDictionaryFriendly(List<StatisticValue> statistics)
    {
        Dictionary<Enums.UserStat, int> userStats = new Dictionary<Enums.UserStat, int>();
        if (statistics == null)
        {
            return userStats;
        }

        foreach (StatisticValue statistic in statistics)
        {
            if (Enum.IsDefined(typeof(Enums.UserStat), statistic.StatisticName))
            {
                Enums.UserStat stat = (Enums.UserStat)Enum.Parse(typeof(Enums.UserStat), statistic.StatisticName);
                userStats[stat] = statistic.Value;
            }
        }

        return userStats;
    }
}
