#region Using statements

using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using Utils;

#endregion

/// <summary>
/// Downloads content in two steps: it gets a download URL from PlayFab, then fetches the bytes with
/// UnityWebRequest. Results go to the callbacks given to the constructor.
/// </summary>
public class PlayFabRemoteFileProxy : INetworkRemoteFileProxy
{
    #region Data
    Action<string, byte[]> _fileFetched;
    Action<string, string> _fileFetchFailed;
    #endregion

    #region Constructor
    /// <summary>
    /// PlayFabRemoteFileProxy is a network implementation layer that lets clients download
    /// remote files through PlayFab's content delivery service.
    /// </summary>
    public PlayFabRemoteFileProxy(Action<string, byte[]> fileFetched, Action<string, string> fileFetchFailed)
    {
        // Both callbacks are called without a null check, so both must be given.
        _fileFetched = fileFetched;
        _fileFetchFailed = fileFetchFailed;
    }
    #endregion

    #region INetworkRemoteFileProxy Implementation

    public void FetchFile(string fileId)
    {
        //this is using the content delivery service provided by PlayFab
        GetContentDownloadUrlRequest request = new GetContentDownloadUrlRequest();
        request.Key = fileId;

        Action<PlayFabError> onError = (error) =>
        {
            _fileFetchFailed(fileId, error.ErrorMessage);
        };

        PlayFabClientAPI.GetContentDownloadUrl(request, OnGetContentDownloadUrlSuccess, onError);
    }

    void OnGetContentDownloadUrlSuccess(GetContentDownloadUrlResult result)
    {
        // Assumes the calling metho sets the fileId as the key
        string fileId = ((GetContentDownloadUrlRequest)result.Request).Key;

        // Runs on a coroutine because the download spans several frames.
        CoroutineRunner.RunCoroutine(DownloadFile(result.URL, fileId));
    }

    IEnumerator DownloadFile(string url, string fileId)
    {
        using (UnityWebRequest uwr = UnityWebRequest.Get(url))
        {
            yield return uwr.SendWebRequest();

            // Both transport failures and HTTP error statuses go to the failure callback with
            // Unity's error text.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                _fileFetchFailed(fileId, uwr.error);
            }
            else
            {
                _fileFetched(fileId, uwr.downloadHandler.data);
            }
        }
    }

    #endregion
}
