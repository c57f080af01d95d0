/*
 * Static cache of title news fetched through a PlayFabTitleNewsProxy and refreshed on each
 * successful user login once Init has run. A successful fetch replaces the cached list, sets
 * IsFullyLoaded and is passed to Fetched. A failure only forwards the error to FetchFailed.
 */
using System;
using System.Collections.Generic;

public static class TitleNewsManager
{
    /// <summary>
    /// Returns a copy, which is empty until the first successful fetch.
    /// </summary>
    public static List<TitleNewsData> TitleNews { get { return new List<TitleNewsData>(_titleNewsData); } }

    public static bool IsFullyLoaded { get; private set; }

    public static event Action<List<TitleNewsData>> Fetched;

    public static event Action<string> FetchFailed;

    public static void Init()
    {
        // Each Init call adds another login handler, so two calls cause two fetches per login.
        LoginManager.UserLoginSucceeded += _ =>
        {
            Fetch();
        };

        _titleNewsProxy.Fetched += OnFetch;
        _titleNewsProxy.FetchFailed += OnFetchFailed;
    }

    public static void Fetch()
    {
        _titleNewsProxy.Fetch();
    }

    private static void OnFetch(List<TitleNewsData> titleNewsData)
    {
        // Set after the first success and never reset here, even if a later fetch fails.
        IsFullyLoaded = true;
        _titleNewsData = titleNewsData;

        if (Fetched != null)
        {
            Fetched(_titleNewsData);
        }
    }

    private static void OnFetchFailed(string error)
    {
        if (FetchFailed != null)
        {
            FetchFailed(error);
        }
    }

    private static ITitleNewsProxy _titleNewsProxy = new PlayFabTitleNewsProxy();
    private static List<TitleNewsData> _titleNewsData = new List<TitleNewsData>();
}
