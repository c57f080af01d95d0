/*
 * Keeps a cache of the local player's statistics, keyed by stat enum, and fetches it through a
 * proxy whenever a login succeeds. Init gives the cache an empty dictionary and wires the
 * handlers. A successful fetch replaces the whole cache and passes it to listeners, and a failure
 * passes on the error string. Reads go through a copying property or through GetUserStat.
 */
using Chimera.Enums;
using JsonFx.Json;
using UnityEngine;
using System;
using System.Collections.Generic;

public static class UserStatisticsManager
{
    public static Dictionary<Enums.UserStat, int> UserStatistics
    {
        // Changes to the returned copy never reach the cache. Reading it before Init throws,
        // because the copy constructor needs a non-null source.
        get { return new Dictionary<Enums.UserStat, int>(_userStatistics); }
    }

    static Dictionary<Enums.UserStat, int> _userStatistics;

    private static NetworkUserStatisticsProxy _userStatisticsProxy = new PlayFabUserStatisticsProxy();

    static event Action<Dictionary<Enums.UserStat, int>> _fetchUserStatisticsSucceeded;
    public static event Action<Dictionary<Enums.UserStat, int>> FetchUsersStatisticsSucceeded
    {
        add
        {
            _fetchUserStatisticsSucceeded += value;
        }
        remove
        {
            _fetchUserStatisticsSucceeded -= value;
        }
    }

    static event Action<string> _fetchUsersStatisticsFailed;
    public static event Action<string> FetchUsersStatisticsFailed
    {
        add
        {
            _fetchUsersStatisticsFailed += value;
        }
        remove
        {
            _fetchUsersStatisticsFailed -= value;
        }
    }

    public static void Init()
    {
        _userStatistics = new Dictionary<Enums.UserStat, int>();

        // Each handler is removed before it is added, so calling Init again still leaves one
        // subscription per handler.
        LoginManager.UserLoginSucceeded -= FetchUserStatistics;
        _userStatisticsProxy.FetchUserStatisticsSucceeded -= HandleFetchUserStatisticsSucceeded;
        _userStatisticsProxy.FetchUserStatisticsFailed -= RaiseFetchUserStatisticsFailed;
        CloudCodeManager.RunCloudScriptSucceeded -= HandleRunCloudScriptSucceeded;

        LoginManager.UserLoginSucceeded += FetchUserStatistics;
        _userStatisticsProxy.FetchUserStatisticsSucceeded += HandleFetchUserStatisticsSucceeded;
        _userStatisticsProxy.FetchUserStatisticsFailed += RaiseFetchUserStatisticsFailed;
        CloudCodeManager.RunCloudScriptSucceeded += HandleRunCloudScriptSucceeded;
    }

    /// <summary>
    /// The argument is ignored; Init subscribes this method directly to
    /// LoginManager.UserLoginSucceeded.
    /// </summary>
    public static void FetchUserStatistics(object notUsed = null)
    {
        _userStatisticsProxy.FetchUserStatistics();
    }

    static void HandleFetchUserStatisticsSucceeded(Dictionary<Enums.UserStat, int> userStats)
    {
        // The proxy's dictionary becomes the cache itself, replacing rather than merging with
        // earlier values, and listeners get that same instance.
        _userStatistics = userStats;

        if (_fetchUserStatisticsSucceeded != null)
            _fetchUserStatisticsSucceeded(_userStatistics);
    }

    static void RaiseFetchUserStatisticsFailed(string error)
    {
        if (_fetchUsersStatisticsFailed != null)
            _fetchUsersStatisticsFailed(error);
    }

    static void HandleRunCloudScriptSucceeded(Enums.CloudCodeFunctionNames functionName, string result)
    {
// no op
    }

    /// <summary>
    /// Returns 0 for a missing stat or a null cache and logs a warning, so a stored zero looks the
    /// same to callers.
    /// </summary>
    public static int GetUserStat(Enums.UserStat stat)
    {
        if (_userStatistics != null)
        {
            if (_userStatistics.ContainsKey(stat))
            {
                return _userStatistics[stat];
            }
            else
            {
                Debug.LogWarning("Failed to get user stat. Does not contain key " + stat.ToString());
            }
        }
        else
        {
            Debug.LogWarning("Failed to get user stat " + stat.ToString() + ": user stats is null");
        }
        return 0;
    }
}
