/*
 * Runs a named PlayFab CloudScript function and reports the outcome through two events. A script
 * that reached the server but raised an error still arrives at the success handler, which reroutes
 * it to the failure path, so subscribers see a success only when the script returned no error;
 * every failure is also logged.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;

public class PlayFabCloudCodeProxy :  INetworkCloudCodeProxy
{
    #region Callback Properties
    private event Action<string, string> _runCloudScriptSucceeded;
    public event Action<string, string> RunCloudScriptSucceeded
    {
        add
        {
            _runCloudScriptSucceeded += value;
        }
        remove
        {
            _runCloudScriptSucceeded -= value;
        }
    }

    private event Action<string> _runCloudScriptFailed;
    public event Action<string> RunCloudScriptFailed
    {
        add
        {
            _runCloudScriptFailed += value;
        }
        remove
        {
            _runCloudScriptFailed -= value;
        }
    }
    #endregion

    public void RunCloudScript(string functionName, object parameters)
    {
        // Live targets the currently published revision of the script.
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
        {
            FunctionName = functionName,
            FunctionParameter = parameters,
            RevisionSelection = CloudScriptRevisionOption.Live
        };

        PlayFabClientAPI.ExecuteCloudScript(request, HandleRunCloudScriptSucceeded, HandleRunCloudScriptFailed);
    }

    private void HandleRunCloudScriptSucceeded(ExecuteCloudScriptResult result)
    {
        if(result.Error != null)
        {
            // Enum.Parse throws ArgumentException if result.Error.Error isn't a PlayFabErrorCode
            // name; the return keeps the success event from also firing.
            HandleRunCloudScriptFailed(new PlayFabError
            {
                Error = (PlayFabErrorCode) Enum.Parse(typeof(PlayFabErrorCode), result.Error.Error),
                ErrorMessage = result.Error.Message
            }); return;
        }

        if(_runCloudScriptSucceeded != null)
        {
            // A null FunctionResult reaches subscribers as a null string.
            _runCloudScriptSucceeded(result.FunctionName, result.FunctionResult?.ToString());
        }
    }

    private void HandleRunCloudScriptFailed(PlayFabError error)
    {
        if(_runCloudScriptFailed != null)
        {
            _runCloudScriptFailed(error.ErrorMessage);
        }

        Utils.PlayFabLogger.LogPlayFabError(error);
    }
}
