/*
 * Fetches the current player's statistics from PlayFab and raises them as a UserStat-keyed
 * dictionary. FetchUserStatistics sends the request. The success handler converts the statistics
 * through PlayFabUtils before raising FetchUserStatisticsSucceeded, and the failure handler raises
 * FetchUserStatisticsFailed with the message, then logs the error.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// An implementation of NetworkUserStatisticsProxy that uses the PlayFab SDK.
/// </summary>
public class PlayFabUserStatisticsProxy : NetworkUserStatisticsProxy
{
	public override event Action<Dictionary<Enums.UserStat, int>> FetchUserStatisticsSucceeded
	{
		add { _fetchUserStatisticsSucceeded += value; }
		remove { _fetchUserStatisticsSucceeded -= value; }
	}
	private event Action<Dictionary<Enums.UserStat, int>> _fetchUserStatisticsSucceeded;

	public override event Action<string> FetchUserStatisticsFailed
	{
		add { _fetchUserStatisticsFailed += value; }
		remove { _fetchUserStatisticsFailed -= value; }
	}
	private event Action<string> _fetchUserStatisticsFailed;

	public override void FetchUserStatistics()
	{
		// An empty request asks for the calling player's statistics with no name filter.
		GetPlayerStatisticsRequest request = new GetPlayerStatisticsRequest { };
		PlayFab.PlayFabClientAPI.GetPlayerStatistics(
			request, HandleFetchUserStatisticsSucceeded, RaiseFetchUserStatisticsFailed);
	}

	private void HandleFetchUserStatisticsSucceeded(GetPlayerStatisticsResult result)
	{
		// The conversion runs even when no one is subscribed.
		Dictionary<Enums.UserStat, int> stats = PlayFabUtils.MakePlayfabUserStatsDictionaryFriendly(result.Statistics);
		if (_fetchUserStatisticsSucceeded != null)
		{
			_fetchUserStatisticsSucceeded(stats);
		}
	}

	private void RaiseFetchUserStatisticsFailed(PlayFabError error)
	{
		if (_fetchUserStatisticsFailed != null)
		{
			_fetchUserStatisticsFailed(error.ErrorMessage);
		}

		Utils.PlayFabLogger.LogPlayFabError(error);
	}
}
