using Assets.Scripts.Common;
using Server.ServerModels;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lazily created clock that follows server time so countdowns match across players.
/// </summary>
public class TimeManager
{
    public TimeManager()
    {

    }
    public static TimeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TimeManager();
            }
            return _instance;
        }
    }

    private static TimeManager _instance = null;

    //This is the server time, This will lag behind Time.realtime slightly, but it keeps it synchronized between other players for events
    private System.DateTime _realtime;

    //Did we fetch our time from the server or not, if not. Set this to utcnow, but only override when the server responds
    private bool _realtimeWasSet;

    //We might need to fetch the time in the future, multiple times, don't do it over and over while we're already doing it
    private bool _fetchingTimeFromServer;

    //Time since startup when realtime was set. If the fetch takes 10 seconds, we need to go back 10 seconds
    private float _timeSinceStartupThatRealtimeWasSet;

    private const string WEEKLY_SETTING_LABEL = "wkc";

    /// <summary>
    /// Fetch the time again from server
    /// </summary>
    public void UpdateRealtimeFromServer()
    {
        _fetchingTimeFromServer = true;
        // Both callbacks unsubscribe, so each fetch listens only until GetServerTime replies or
        // any cloud script fails.
        CloudCodeManager.RunCloudScriptSucceeded += RunCloudScriptSucceeded;
        CloudCodeManager.RunCloudScriptFailed += RunCloudScriptFailed;
        CloudCodeManager.RunCloudScript(Enums.CloudCodeFunctionNames.GetServerTime, new CloudCodeBaseRequest());
    }

    private void RunCloudScriptSucceeded(Enums.CloudCodeFunctionNames functionName, string results)
    {
        // Replies for other cloud functions also reach this handler, and they are ignored here.
        if (functionName == Enums.CloudCodeFunctionNames.GetServerTime)
        {
            _fetchingTimeFromServer = false;
            CloudCodeManager.RunCloudScriptSucceeded -= RunCloudScriptSucceeded;
            CloudCodeManager.RunCloudScriptFailed -= RunCloudScriptFailed;
            Dictionary<string, object> data = JsonFx.Json.JsonReader.Deserialize(results, typeof(Dictionary<string, object>)) as Dictionary<string, object>;

            double timestamp = 0;

            if (data.ContainsKey("currentTime"))
            {
                // currentTime is Unix epoch milliseconds. For example, 86400000 gives 1970-01-02.
                // A missing key leaves 0, which gives 1970-01-01.
                timestamp = double.Parse(data["currentTime"].ToString());
            }

            _realtime = new System.DateTime(1970, 1, 1).AddMilliseconds(timestamp);
            _timeSinceStartupThatRealtimeWasSet = Time.realtimeSinceStartup;
            _realtimeWasSet = true;
        }
    }

    private void RunCloudScriptFailed(string error)
    {
        _fetchingTimeFromServer = false;
        CloudCodeManager.RunCloudScriptSucceeded -= RunCloudScriptSucceeded;
        CloudCodeManager.RunCloudScriptFailed -= RunCloudScriptFailed;
        Debug.LogWarning("Failed to get server time: " + error);
    }

    /// <summary>
    /// _realtime is set once, but is only updated by UpdateRealtimeFromServer. The time elapsed since it was set
    /// is added to the result.
    /// </summary>
    public System.DateTime CurrentTime()
    {
        if (_realtimeWasSet)
        {
            // Example: the server said 12:00:00 when realtimeSinceStartup was 30. At 45 this
            // returns 12:00:15.
            float secondsSinceStartup = Time.realtimeSinceStartup - _timeSinceStartupThatRealtimeWasSet;
            return _realtime.AddSeconds(secondsSinceStartup);
        }
        else
        {
            if (!_fetchingTimeFromServer) UpdateRealtimeFromServer();
            // Until the server answers, the local UTC clock is used, and a fetch starts unless one
            // is already running.
            return System.DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Get seconds until midnight(of time zone), Note that this returns a double. 
    /// The server takes a bit of time, you might accidently go before midnight so note
    /// middle of the night.
    /// </summary>
    public double GetSecondsUntilNextDay()
    {
        System.DateTime current = CurrentTime();
        // Targets 23:59:59 of the current day, so the result is one second short of true midnight.
        // At 23:00:00 it returns 3599.
        System.DateTime midnight = new System.DateTime(current.Year, current.Month, current.Day, 23, 59, 59); //Midnight
        double secondsUntilMidnight = (midnight - current).TotalSeconds;

        return secondsUntilMidnight;
    }

    /// <summary>
    /// Get Week ID, Zero start
    /// </summary>
    public int GetWeeklyId()
    {
        GetStartDate();

        // Days of year 1–6 give week 0 and days 7–13 give week 1, so week 0 is six days long.
        return Instance.CurrentTime().DayOfYear / 7;
    }

    public System.TimeSpan GetTimeUntilNextWeek()
    {
        GetStartDate();

        System.TimeSpan difference = Instance.CurrentTime() - _startDate;

        // What is left of the current 7-day period counted from _startDate.
        System.TimeSpan timeUntilNextWeek = System.TimeSpan.FromDays(7) -
            System.TimeSpan.FromTicks(difference.Ticks % System.TimeSpan.FromDays(7).Ticks);

        return timeUntilNextWeek;
    }

    /// <summary>
    /// Get weekly start date
    /// </summary>
    public void GetStartDate()
    {
        if (_startDate == System.DateTime.MinValue)
        {
            _startDate = default(System.DateTime);
        }
    }

    /// <summary>
    /// This is when the week count starts.
    /// </summary>
    private static System.DateTime _startDate = System.DateTime.MinValue;
}
