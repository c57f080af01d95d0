/*
 * Fetches key-value config data through a PlayFab proxy after each successful login and serves
 * typed reads from the last result. FetchConfigData clears IsLoaded and ignores new requests while
 * one is running. On success the data is stored and IsLoaded is set; on failure only the
 * in-progress flag is cleared. Each reader returns an empty string or zero when the data, the key
 * or the parse is missing, so callers cannot tell a missing value from zero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class ConfigDataManager
{
    private static NetworkConfigDataProxy _configDataProxy = new PlayFabConfigDataProxy();

    private static Dictionary<string, string> _configData;

    /// <summary>
    /// Blocks overlapping requests; both the success and the failure handler clear it.
    /// </summary>
    static bool _fetchInProgress = false;

    public static bool IsLoaded { get; private set; }

    private static event Action _fetchConfigDataSucceeded;
    public static event Action FetchConfigDataSucceeded
    {
        add { _fetchConfigDataSucceeded += value; }
        remove { _fetchConfigDataSucceeded -= value; }
    }

    private static event Action _fetchConfigDataFailed;
    public static event Action FetchConfigDataFailed
    {
        add { _fetchConfigDataFailed += value; }
        remove { _fetchConfigDataFailed -= value; }
    }

    public static void Init()
    {
        // Removing before adding keeps one registration per event when Init is called again.
        LoginManager.UserLoginSucceeded -= UserLoginSucceeded;
        _configDataProxy.FetchConfigDataSucceeded -= RaiseFetchConfigDataSucceeded;
        _configDataProxy.FetchConfigDataFailed -= RaiseFetchConfigDataFailed;

        LoginManager.UserLoginSucceeded += UserLoginSucceeded;
        _configDataProxy.FetchConfigDataSucceeded += RaiseFetchConfigDataSucceeded;
        _configDataProxy.FetchConfigDataFailed += RaiseFetchConfigDataFailed;
    }

    static void UserLoginSucceeded(string userId)
    {
        FetchConfigData();
    }

    public static void FetchConfigData()
    {
        if (_fetchInProgress)
        {
            Debug.Log("[ConfigDataManager] Fetch was requested, but already fetching data. Ignoring this request.");
            return;
        }

        // IsLoaded stays false for the whole fetch, though earlier data is still readable until
        // the new result replaces it.
        IsLoaded = false;
        _fetchInProgress = true;
        _configDataProxy.FetchConfigData();
    }

    static void RaiseFetchConfigDataSucceeded(Dictionary<string, string> configData)
    {
        IsLoaded = true;
        _fetchInProgress = false;

        _configData = configData;

        if (_fetchConfigDataSucceeded != null)
        {
            _fetchConfigDataSucceeded();
        }
    }

    /// <summary>
    /// After a failure IsLoaded stays false, and any earlier data stays in place.
    /// </summary>
    static void RaiseFetchConfigDataFailed(string error)
    {
        _fetchInProgress = false;

        if (_fetchConfigDataFailed != null)
        {
            _fetchConfigDataFailed();
        }
    }

    /// <summary>
    /// Keys are looked up by enum member name. Missing data or a missing key is logged and returns
    /// an empty string.
    /// </summary>
    public static string GetConfigDataString(Enums.ConfigDataKeys configKey)
    {
        if (_configData != null)
        {
            if (_configData.ContainsKey(configKey.ToString()))
            {
                return _configData[configKey.ToString()];
            }
            else
            {
                Debug.Log("Config data key not found: " + configKey);
            }
        }
        else
        {
            Debug.Log("Config data not initialized");
        }

        return string.Empty;
    }

    public static float GetConfigDataFloat(Enums.ConfigDataKeys configKey)
    {
        string dataString = GetConfigDataString(configKey);
        if (string.IsNullOrEmpty(dataString))
        {
            return 0;
        }

        float returnValue = 0;
        // Config values are written with a dot, so they are read the same on every device culture.
        if (float.TryParse(dataString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out returnValue))
        {
            return returnValue;
        }
        else
        {
            Debug.LogErrorFormat("Cannot cast config data {0} from {1} to float", configKey.ToString(), dataString);
        }

        return 0;
    }

    public static int GetConfigDataInt(Enums.ConfigDataKeys configKey)
    {
        string dataString = GetConfigDataString(configKey);
        if (string.IsNullOrEmpty(dataString))
        {
            return 0;
        }

        int returnValue = 0;
        // NumberStyles.Integer allows surrounding whitespace and a leading sign but no decimal
        // point, so "2.5" fails and yields 0.
        if (int.TryParse(dataString, NumberStyles.Integer, CultureInfo.InvariantCulture, out returnValue))
        {
            return returnValue;
        }
        else
        {
            Debug.LogErrorFormat("Cannot cast config data {0} from {1} to int", configKey.ToString(), dataString);
        }

        return 0;
    }

    /// <summary>
    /// The value is read as an integer, and any non-zero value is true. "0", a missing key, or text
    /// such as "true" that does not parse as an int all give false.
    /// </summary>
    public static bool GetConfigDataBool(Enums.ConfigDataKeys configKey)
    {
        int enabledInt = GetConfigDataInt(configKey);

        return enabledInt != 0;
    }
}
