/*
 * Joins or creates a random battle room through the matchmaking manager, then records matchmaking
 * and match-join analytics and starts the game after a one-second delay. AutoJoinBattleRoom
 * subscribes three handlers to the connection manager's events before asking for a room. Each
 * handler removes all three subscriptions first. The two failure handlers then call
 * AutoJoinBattleRoom again, so retries have no limit, and OnDestroy also unsubscribes.
 */
using System.Collections;
using Analytics;
using Analytics.Schemas;
using Snails;
using UnityEngine;

public class AutoLoadBattle : MonoBehaviour
{
    private float _matchmakingTimer = 0;

    [SerializeField]
    private float _searchTime = 1;

    [SerializeField]
    private float _countdownTimer = 1;

    public void AutoJoinBattleRoom()
    {
        PhotonConnectionManager.Instance.JoinedRoom += JoinedRoom;
        PhotonConnectionManager.Instance.PhotonJoinRoomFailed += JoinRoomFailed;
        PhotonConnectionManager.Instance.PhotonCreateRoomFailed += CreateRoomFailed;

        MatchMakingManager.JoinRandomOrCreateRoom(_searchTime);
        // The start time uses real time, so time scale does not affect the elapsed seconds that
        // JoinedRoom reports.
        _matchmakingTimer = Time.realtimeSinceStartup;
    }

    private void JoinedRoom(Room room)
    {
        var matchmakingElapsed = Time.realtimeSinceStartup - _matchmakingTimer;
        AnalyticsManager.RecordEvent(new LeftMatchmakingEvent(1, LeftMatchmakingEvent.Reason.match_start, false, MatchType.team_death_match, matchmakingElapsed));
        
        object level;
        // If the room has no "Level" property, level stays null and the string cast passes null
        // on.
        room.CustomProperties.TryGetValue("Level", out level);

        AnalyticsManager.RecordEvent(new JoinedMatchEvent(false, room.Name, MatchType.team_death_match, (string)level, room.PlayerCount));

        UnSub();

        StartCoroutine(DelayStartGame());
    }

    IEnumerator DelayStartGame()
    {
        yield return new WaitForSeconds(1);
        Debug.Log("Joined room! Starting game.");

        var gameManager = GameManager.Instance;
        gameManager.StartGame(_countdownTimer);
    }

    private void CreateRoomFailed()
    {
        // Unsubscribing before the retry keeps the next += from adding a second copy of each
        // handler.
        UnSub();
        Debug.LogError("Failed to CREATE a room. Trying Again.");
        AutoJoinBattleRoom();
    }

    private void JoinRoomFailed()
    {
        UnSub();
        Debug.LogError("Failed to JOIN a room. Trying Again.");
        AutoJoinBattleRoom();
    }

    private void UnSub()
    {
        if (PhotonConnectionManager.IsInstantiated)
        {
            PhotonConnectionManager.Instance.JoinedRoom -= JoinedRoom;
            PhotonConnectionManager.Instance.PhotonJoinRoomFailed -= JoinRoomFailed;
            PhotonConnectionManager.Instance.PhotonCreateRoomFailed -= CreateRoomFailed;
        }
    }

    private void OnDestroy()
    {
        UnSub();
    }
}
