/*
 * Sends cloud script calls through a PlayFab proxy by function name and republishes the results as
 * static events. Init must run before results arrive, since it wires the proxy's events. On
 * success the returned function name is parsed back into the enum.
 */
using System;

public static class CloudCodeManager
{
    private static INetworkCloudCodeProxy _cloudCodeProxy = new PlayFabCloudCodeProxy();

    private static event Action<Enums.CloudCodeFunctionNames, string> _runCloudScriptSucceeded;
    public static event Action<Enums.CloudCodeFunctionNames, string> RunCloudScriptSucceeded
    {
        add { _runCloudScriptSucceeded += value; }
        remove { _runCloudScriptSucceeded -= value; }
    }

    private static event Action<string> _runCloudScriptFailed;
    public static event Action<string> RunCloudScriptFailed
    {
        add { _runCloudScriptFailed += value; }
        remove { _runCloudScriptFailed -= value; }
    }

    public static void Init()
    {
        // Removing before adding keeps one registration per event when Init is called again.
        _cloudCodeProxy.RunCloudScriptSucceeded -= RaiseRunCloudScriptSucceeded;
        _cloudCodeProxy.RunCloudScriptFailed -= RaiseRunCloudScriptFailed;

        _cloudCodeProxy.RunCloudScriptSucceeded += RaiseRunCloudScriptSucceeded;
        _cloudCodeProxy.RunCloudScriptFailed += RaiseRunCloudScriptFailed;
    }

    static void RaiseRunCloudScriptFailed(string error)
    {
        if (_runCloudScriptFailed != null)
        {
            _runCloudScriptFailed(error);
        }
    }

    static void RaiseRunCloudScriptSucceeded(string functionName, string results)
    {
        // Enum.Parse throws when the returned name matches no enum member, and in that case no
        // listener hears of the success.
        Enums.CloudCodeFunctionNames parsedFunctionName = (Enums.CloudCodeFunctionNames)Enum.Parse(typeof(Enums.CloudCodeFunctionNames), functionName);
        if (_runCloudScriptSucceeded != null)
        {
            _runCloudScriptSucceeded(parsedFunctionName, results);
        }
    }

    public static void RunCloudScript(Enums.CloudCodeFunctionNames functionName, object parameters)
    {
        // The enum member's name is sent as the function name.
        _cloudCodeProxy.RunCloudScript(functionName.ToString(), parameters);
    }
}
