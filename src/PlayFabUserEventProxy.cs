/*
 * Writes named player events to PlayFab for battle start, battle end, lobby join and matchmaking
 * join. Every call shares one pair of handlers, which only log the outcome, so nothing is reported
 * back to callers.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;

public class PlayFabUserEventProxy : INetworkUserEventProxy
{
    public void LogBattleStarted()
    {
        WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest
        {
            EventName = "player_battle_started"
        };
        PlayFab.PlayFabClientAPI.WritePlayerEvent(
            request, OnEventWriteSuccess, OnEventWriteFailure);
    }

    public void LogBattleEnded()
    {
        // Finds the local player's match info by the current user's gamer tag, in order to read
        // the score.
        PlayerInfo localInfo = PlayerInfoManager.Instance.GetPlayerInfoByName(UserManager.CurrentUser.GamerTag);

        Dictionary<string, System.Object> body = new Dictionary<string, object>();
        // The score travels in the event body under player_battle_score. The other events send no
        // body.
        body.Add("player_battle_score", localInfo.score);

        WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest
        {
            EventName = "player_battle_ended",
            Body = body
        };
        PlayFab.PlayFabClientAPI.WritePlayerEvent(
            request, OnEventWriteSuccess, OnEventWriteFailure);
    }

    public void LogLobbyJoined()
    {
        WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest
        {
            EventName = "player_joined_lobby"
        };
        PlayFab.PlayFabClientAPI.WritePlayerEvent(
            request, OnEventWriteSuccess, OnEventWriteFailure);
    }

    public void LogMatchmakingJoined()
    {
        WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest
        {
            EventName = "player_joined_matchmaking"
        };
        PlayFab.PlayFabClientAPI.WritePlayerEvent(
            request, OnEventWriteSuccess, OnEventWriteFailure);
    }

    private void OnEventWriteSuccess(WriteEventResponse response)
    {
        // Reads the event name back from the request attached to the response.
        Debug.LogFormat("Successfully logged event: {0}",
            (response.Request as WriteClientPlayerEventRequest).EventName);
    }

    private void OnEventWriteFailure(PlayFabError error)
    {
        // A failure is logged as an error only. The event is not retried or reported.
        Debug.LogErrorFormat("Error logging event: {0}",
            error.ErrorMessage);
    }
}
