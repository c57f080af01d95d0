/*
 * Fetches up to ten PlayFab title news items and hands listeners only those already published,
 * oldest first. Fetch starts the request. OnFetchSuccess filters the items, converts them to
 * TitleNewsData and raises Fetched, while OnFetchFailed logs the error and raises FetchFailed with
 * its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// An implementation of ITitleNewsProxy that uses the PlayFab SDK.
/// </summary>
public class PlayFabTitleNewsProxy : ITitleNewsProxy
{
	public event Action<List<TitleNewsData>> Fetched
	{
		add { _fetched += value; }
		remove { _fetched -= value; }
	}
	private event Action<List<TitleNewsData>> _fetched;

	public event Action<string> FetchFailed
	{
		add { _fetchFailed += value; }
		remove { _fetchFailed -= value; }
	}
	private event Action<string> _fetchFailed;

	public void Fetch()
	{
		GetTitleNewsRequest request = new GetTitleNewsRequest
		{
			Count = 10
		};
		PlayFab.PlayFabClientAPI.GetTitleNews(request,
			OnFetchSuccess, OnFetchFailed);
	}

	private void OnFetchSuccess(GetTitleNewsResult result)
	{
		List<TitleNewsData> news = new List<TitleNewsData>();

		// Sort the news from oldest to newest.
		List<TitleNewsItem> sortedNews = result.News;
		sortedNews.Sort((TitleNewsItem a, TitleNewsItem b) =>
		{
			return a.Timestamp.CompareTo(b.Timestamp);
		});

		foreach (TitleNewsItem newsItem in sortedNews)
		{
			// Don't add a news item if it's in the future.
			if (newsItem.Timestamp > System.DateTime.UtcNow)
			{
				continue;
			}
			news.Add(new TitleNewsData(
				newsItem.Title,
				newsItem.Body,
				newsItem.Timestamp
			));
		}
		if (_fetched != null)
		{
			_fetched(news);
		}
	}

	private void OnFetchFailed(PlayFabError error)
	{
		Utils.PlayFabLogger.LogPlayFabError(error);
		if (_fetchFailed != null)
		{
			_fetchFailed(error.ErrorMessage);
		}
	}
}
