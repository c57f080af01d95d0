using System;

/// <summary>
/// Runs server scripts on the network backend. Success gives the function name and its result as
/// JSON; failure gives the error message.
/// </summary>
public interface INetworkCloudCodeProxy
{
    event Action<string, string> RunCloudScriptSucceeded;
    event Action<string> RunCloudScriptFailed;

    void RunCloudScript(string functionName, object parameters);
}
