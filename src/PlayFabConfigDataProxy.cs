/*
 * Fetches PlayFab title data for every key named in the ConfigDataKeys enum and passes the result
 * to subscribers. FetchConfigData sends the request, PlayFab calls one of the two handlers, and
 * each handler raises its event only if someone subscribed; failures are logged too.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using PlayFab.ClientModels;
using PlayFab;

public class PlayFabConfigDataProxy : NetworkConfigDataProxy
{
    #region Callback Properties
    private event Action<Dictionary<string, string>> _fetchConfigDataSucceeded;
    public override event Action<Dictionary<string, string>> FetchConfigDataSucceeded
    {
        add
        {
            _fetchConfigDataSucceeded += value;
        }
        remove
        {
            _fetchConfigDataSucceeded -= value;
        }
    }

    private event Action<string> _fetchConfigDataFailed;
    public override event Action<string> FetchConfigDataFailed
    {
        add
        {
            _fetchConfigDataFailed += value;
        }
        remove
        {
            _fetchConfigDataFailed -= value;
        }
    }
    #endregion

    #region Interface API Implementation
    public override void FetchConfigData()
    {
        var request = new GetTitleDataRequest();
        // Each enum member name becomes a requested key, so adding a member to ConfigDataKeys
        // widens the request with no other change here.
        request.Keys = Enum.GetNames(typeof(Enums.ConfigDataKeys)).ToList();

        PlayFabClientAPI.GetTitleData(request, HandleFetchConfigDataSucceeded, HandleFetchConfigDataFailed);
    }
    #endregion

    #region Private Functions
    private void HandleFetchConfigDataSucceeded(GetTitleDataResult result)
    {
        if(_fetchConfigDataSucceeded != null)
        {
            // The dictionary goes to subscribers exactly as PlayFab returned it, with no
            // filtering.
            _fetchConfigDataSucceeded(result.Data);
        }
    }

    private void HandleFetchConfigDataFailed(PlayFabError error)
    {
        if (_fetchConfigDataFailed != null)
        {
            _fetchConfigDataFailed(error.ErrorMessage);
        }

        Utils.PlayFabLogger.LogPlayFabError(error);
    }
    #endregion
}
