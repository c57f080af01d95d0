/*
 * FetchUserStatistics starts a request answered by an event carrying stat-to-integer values, or by
 * one carrying an error string.
 */
using System;
using System.Collections.Generic;

public abstract class NetworkUserStatisticsProxy
{
    #region Abstract Functions
    public abstract void FetchUserStatistics();
    #endregion

    #region Callback Properties
    public abstract event Action<Dictionary<Enums.UserStat, int>> FetchUserStatisticsSucceeded;
    public abstract event Action<string> FetchUserStatisticsFailed;
    #endregion
}
