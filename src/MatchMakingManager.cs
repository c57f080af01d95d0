using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ExitGames.Client.Photon;
using Constants;
using Snails;
using Utils;
using Analytics.Schemas;
using UnityEngine;

using Random = UnityEngine.Random;

/// <summary>
/// Manages the various options for joining a match based on user input
/// </summary>
public static class MatchMakingManager
{
    private const string DEFAULT_ROOM_NAME = "Game";
    
    // Delegate called if attempting to join a room fails, allows for retrying another approach.
    private static Action _joinRoomFailed;
    private static bool _errorPopupActive;
    private static float _lastRoomJoinAttemptTime;
    private static Coroutine _joinRandomRoomRoutine;
    private static float _matchingTimer;

    // Called when entering matchmaking.
    public static event Action EnteringMatchmaking
    {
        add { _enteringMatchmaking += value; }
        remove { _enteringMatchmaking -= value; }
    }
    private static Action _enteringMatchmaking;
    // Called if we fail to find a match for any reason.
    public static event Action MatchMakingFailed
    {
        add { _matchMakingFailed += value; }
        remove { _matchMakingFailed -= value; }
    }
    private static Action _matchMakingFailed;

    /// <summary>
    /// Time of which, it will attempt to find a matching room
    /// </summary>
    private static float RandomQuerySearchTime
    {
        get
        {
            // A new value in the range 4 to 8 seconds is drawn on every read. A while condition
            // that reads this property therefore compares against a different limit on each pass.
            return Random.Range(4f, 8f);
        }
    }

    public static void Init()
    {
        _errorPopupActive = false;
        // The error popup's RETRY runs matchmaking again.
        MatchMakingFailed -= RestartMatchmaking;
        MatchMakingFailed += RestartMatchmaking;
    }


    /// <summary>
    /// Enters Matchmaking.
    /// </summary>
    public static void EnterMatchmaking()
    {
        UserManager.LogMatchmakingJoined();
        if (PhotonNetwork.inRoom)
        {
            // The handler is subscribed before LeaveRoom so the leave event cannot be missed. The
            // handler unsubscribes itself when it runs.
            PhotonConnectionManager.Instance.LeftRoom += JoinRandomRoomOnLeaveRoom;
            PhotonConnectionManager.Instance.LeaveRoom();
        }
        else
        {
            JoinRandomRoomOnLeaveRoom();
        }

        Analytics.AnalyticsManager.RecordEvent(new JoinedMatchmakingEvent(1, false, MatchType.team_death_match));

        // Real time is used so that the matchmaking duration reported when the player quits is not
        // affected by time scale.
        _matchingTimer = Time.realtimeSinceStartup;
    }

    public static void RestartMatchmaking()
    {
        // The handler is removed first so that repeated restarts do not stack subscriptions, and
        // the handler runs only once per leave.
        PhotonConnectionManager.Instance.LeftRoom -= RestartMatchmaking;
        if (PhotonNetwork.inRoom)
        {
            PhotonConnectionManager.Instance.LeftRoom += RestartMatchmaking;
            PhotonConnectionManager.Instance.LeaveRoom();
        }
        else
        {
            JoinRandomRoom(CreateNewRoom, RandomQuerySearchTime);
        }
    }

    private static void JoinRandomRoomOnLeaveRoom()
    {
        if (_enteringMatchmaking != null)
        {
            _enteringMatchmaking();
        }
        PhotonConnectionManager.Instance.LeftRoom -= JoinRandomRoomOnLeaveRoom;
        SceneLoader.LoadMatchmaking();
        JoinRandomRoom(CreateNewRoom, RandomQuerySearchTime);
    }

    public static void QuitMatchMaking()
    {
        // The search coroutine is stopped first so that it cannot join or create a room after the
        // player has quit.
        if (_joinRandomRoomRoutine != null)
        {
            GameManager.Instance.StopCoroutine(_joinRandomRoomRoutine);
            _joinRandomRoomRoutine = null;
        }
        // IsJoiningOrHasJoinedRoom also covers a join that is still in progress, so that join is
        // left instead of completing after the player quits.
        if (PhotonConnectionManager.Instance.IsJoiningOrHasJoinedRoom)
        {
            PhotonConnectionManager.Instance.LeftRoom += OnLeftRoomFromMatchMaking;
            PhotonConnectionManager.Instance.LeaveRoom();
        }
        else
        {
            OnLeftRoomFromMatchMaking();
        }
    }

    private static void OnLeftRoomFromMatchMaking()
    {
        PhotonConnectionManager.Instance.LeftRoom -= OnLeftRoomFromMatchMaking;
        GameManager.Instance.LoadLobby(Enums.LobbySpawn.MatchmakingGate);
        var matchmakingTime = Time.realtimeSinceStartup - _matchingTimer;
        Analytics.AnalyticsManager.RecordEvent(new LeftMatchmakingEvent(1, LeftMatchmakingEvent.Reason.user_abandon, false, MatchType.team_death_match, matchmakingTime));
    }



    // Joins the lobby
    public static void LoadLobby()
    {
        // The handler is removed and then added again so that it is subscribed exactly once,
        // however many times LoadLobby is called.
        PhotonConnectionManager.Instance.JoinedRoom -= LoadLobbyScene;
        PhotonConnectionManager.Instance.JoinedRoom += LoadLobbyScene;
        // If no open lobby is found within the search time, a new lobby is created.
        _joinRoomFailed = CreateLobbyRoom;
        _joinRandomRoomTimer = 0;
        _lastRoomJoinAttemptTime = Time.time;

        // Any running search is stopped so that two coroutines never share the same timer fields.
        if (_joinRandomRoomRoutine != null)
        {
            GameManager.Instance.StopCoroutine(_joinRandomRoomRoutine);
            _joinRandomRoomRoutine = null;
        }
        if (PhotonNetwork.connected)
        {
            _joinRandomRoomRoutine = GameManager.Instance.StartCoroutine(FindOpenLobby());
        }
        else
        {
            // Retry connecting to the server
            PhotonConnectionManager.Instance.ReconnectToPhoton(LoadLobby, SceneLoader.LoadBootloader);
        }

    }

    private static float _joinRandomRoomTimer = 0;

    private static string[] _publiclyViewedRoomProperties = new string[]{"TeamCount", "GameMode", "FF", "Level", "Started", "PrivateMatch", "Invites", "MatchLength", "MatchEndPoint", "IsChallenge", "Rank", "HasEnded", "OwnerLevel", "MatchStartServerTime", "LobbyRoom"};
    // Look repeatedly for an open lobby, if you find one, join it, if you dont, make it.
    private static IEnumerator FindOpenLobby()
    {
        // The timer counts time since the last attempt plus 0.25 for each empty check. For
        // example, 16 empty checks add 4 seconds, which is the lowest possible limit.
        _joinRandomRoomTimer += Time.time - _lastRoomJoinAttemptTime;

        // How long to wait between checks
        float timeBetweenChecks = .25f;

        while (_joinRandomRoomTimer < RandomQuerySearchTime)
        {
            var roomList = GetFilteredLobbyRoomList();
            if (roomList.Count > 0)
            {
                // Removed before it is added so that repeated searches leave at most one handler
                // subscribed.
                PhotonConnectionManager.Instance.PhotonJoinRoomFailed -= LoadLobby;
                PhotonConnectionManager.Instance.PhotonJoinRoomFailed += LoadLobby;
                // Prefers the lobby with the most players so that players gather in one shared
                // lobby.
                var lobby = roomList.OrderByDescending(room => room.PlayerCount).First();
                PhotonConnectionManager.Instance.JoinRoom(lobby.Name);
                // Cleared so that the fallback after the loop does not create a lobby when a join
                // is already under way.
                _joinRoomFailed = null;

                _lastRoomJoinAttemptTime = Time.time;
                yield break;
            }

            _joinRandomRoomTimer += timeBetweenChecks;
            yield return new WaitForSeconds(timeBetweenChecks);
        }

        if (_joinRoomFailed != null)
        {
            _joinRoomFailed();
            _joinRoomFailed = null;
        }
    }

    private static void CreateLobbyRoom()
    {
        CloudCodeManager.RunCloudScript(Enums.CloudCodeFunctionNames.SendEmptyLobbyNotification, new Server.ServerModels.CloudCodeBaseRequest());
        var roomConfig = GetLobbyRoomConfig();
        // The GUID suffix makes each new lobby name unique, so JoinOrCreateRoom creates a lobby
        // rather than joining an existing one.
        string roomName = string.Format("Lobby-{0}", System.Guid.NewGuid().ToString());
        PhotonConnectionManager.Instance.JoinOrCreateRoom(roomName, roomConfig);
    }

    private static List<RoomInfo> GetFilteredLobbyRoomList()
    {
        List<RoomInfo> roomList = PhotonNetwork.GetRoomList().ToList();
        roomList.RemoveAll(room =>
        {
            return IsFull(room) || IsNotLobby(room);
        });

        return roomList;
    }

    private static Room GetLobbyRoomConfig()
    {
        // Settings are reset before LobbyRoom is set, so the lobby flag is not cleared by the
        // reset.
        GameSettingsManager.Instance.ResetGameSettings();
        GameSettingsManager.Instance.LobbyRoom = true;

        RoomOptions options = new RoomOptions();
        options.IsOpen = true;
        options.IsVisible = true;
        options.MaxPlayers = System.Convert.ToByte(ConfigDataManager.GetConfigDataInt(Enums.ConfigDataKeys.lobbyMaxPlayers));
        options.CustomRoomProperties = GameSettingsManager.Instance.GetRoomProperties();
        options.CustomRoomPropertiesForLobby = _publiclyViewedRoomProperties;

        return new Room(SceneNames.Scenes.Lobby.ToString(), options);
    }

    private static void JoinLobbyRoomFailed()
    {
        Debug.LogError("Failed to join the lobby");
    }

    private static void LoadLobbyScene(Room room)
    {
        PhotonConnectionManager.Instance.JoinedRoom -= LoadLobbyScene;
        PhotonConnectionManager.Instance.PhotonJoinRoomFailed -= LoadLobby;
        SceneLoader.LoadLobby();
    }

    /// <summary>
    /// Creates a new room, and prepares the game settings for the room
    /// </summary>
    private static void CreateNewRoom()
    {
        CreateNewRoom(false);
    }

    private static void CreateNewRoom(bool isPrivate)
    {
        //Set up game settings for new room
        GameSettingsManager.Instance.ResetGameSettings();
        GameSettingsManager.Instance.MatchLength = ConfigDataManager.GetConfigDataFloat(Enums.ConfigDataKeys.roomMatchLength);
        GameSettingsManager.Instance.RoomName = GetUniqueRoomName();
        GameSettingsManager.Instance.LevelName = SceneNames.GetRandomMap();
        GameSettingsManager.Instance.NumberOfTeams = 2;
        GameSettingsManager.Instance.CurrentGameMode = Enums.GameModeType.TimedMatch;
        // A private room gets a random GUID as its password. A public room gets an empty password.
        GameSettingsManager.Instance.Password = isPrivate ? System.Guid.NewGuid().ToString() : string.Empty;
        GameSettingsManager.Instance.FriendlyFire = false;
        GameSettingsManager.Instance.GameStarted = false;

        // These subscriptions are added on every call, and whichever handler runs removes both.
        PhotonConnectionManager.Instance.CreatedRoom += CreatedRoom;
        PhotonConnectionManager.Instance.PhotonCreateRoomFailed += CreateRoomFailed;

        RoomOptions options = new RoomOptions();
        options.CustomRoomProperties = GameSettingsManager.Instance.GetRoomProperties();
        options.CustomRoomPropertiesForLobby = _publiclyViewedRoomProperties;
        options.IsVisible = true;
        options.IsOpen = true;
        options.MaxPlayers = 8;

        Room room = new Room(GameSettingsManager.Instance.RoomName, options);

        PhotonConnectionManager.Instance.CreateRoom(room);
    }

    /// <summary>
    /// After the room was created, listen for joining it and store the match start time in the room properties.
    /// </summary>
    private static void CreatedRoom(Room room)
    {
        PhotonConnectionManager.Instance.CreatedRoom -= CreatedRoom;
        PhotonConnectionManager.Instance.PhotonCreateRoomFailed -= CreateRoomFailed;
        PhotonConnectionManager.Instance.JoinedRoom += JoinedRoom;
        PhotonConnectionManager.Instance.PhotonJoinRoomFailed += JoinRoomFailed;

        var properties = room.CustomProperties;
        // PhotonNetwork.time is the shared server clock, so every client reads the same start
        // time.
        properties["MatchStartTime"] = PhotonNetwork.time;
        room.SetCustomProperties(properties);
    }

    private static void JoinedRoom(Room room)
    {
        PhotonConnectionManager.Instance.JoinedRoom -= JoinedRoom;
        PhotonConnectionManager.Instance.PhotonJoinRoomFailed -= JoinRoomFailed;
        PhotonConnectionManager.Instance.PhotonJoinRoomFailed -= RetryJoinRandomRoom;
    }

    private static void JoinRoomFailed()
    {
        PhotonConnectionManager.Instance.PhotonJoinRoomFailed -= JoinRoomFailed;


        // The flag allows only one error popup at a time. It is reset in HandleMatchMakingFailed
        // when the popup's button is pressed.
        if (!_errorPopupActive)
        {
            _errorPopupActive = true;
            UIConfirmMenu.CreateErrorPopup(Messages.MatchmakingMessages.FAILED_TO_JOIN_GAME, HandleMatchMakingFailed, Messages.ButtonMessages.RETRY);
        }
    }

    private static void CreateRoomFailed()
    {
        PhotonConnectionManager.Instance.PhotonCreateRoomFailed -= CreateRoomFailed;
        PhotonConnectionManager.Instance.CreatedRoom -= CreatedRoom;

        if (!_errorPopupActive)
        {
            _errorPopupActive = true;
            UIConfirmMenu.CreateErrorPopup(Messages.PhotonErrorMessages.Create_ROOM_FAILED, HandleMatchMakingFailed, Messages.ButtonMessages.RETRY);
        }
    }

    private static void HandleMatchMakingFailed()
    {
        _errorPopupActive = false;
        if (_matchMakingFailed != null)
        {
            _matchMakingFailed();
        }
    }

    /// <summary>
    /// Gets a unique room name, using the default room name as a starting point.
    /// </summary>
    private static string GetUniqueRoomName()
    {
        // The int overload's upper bound is exclusive, so this gives 100 to 999. A name looks like
        // "Game" + "512" + a GUID.
        int rand = Random.Range(100, 1000);
        return DEFAULT_ROOM_NAME + rand.ToString() + System.Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Gets the current list of rooms, filters out private, full, lobby and corrupt rooms, and applies the current game settings filters.
    /// </summary>
    private static List<RoomInfo> GetFilteredRoomList()
    {
        List<string> levelFilter = GameSettingsManager.Instance.FilterLevel;
        List<Enums.GameModeType> gameModeFilter = GameSettingsManager.Instance.FilterGameMode;

        List<RoomInfo> roomList = PhotonNetwork.GetRoomList().ToList();
        roomList.RemoveAll(room =>
        {
            return IsNotSelectedLevel(room, levelFilter)
            || IsNotSelectedGameMode(room, gameModeFilter)
            || IsPrivateMatch(room)
            || IsFull(room)
            || IsLobby(room)
            || IsCorrupt(room);
        });

        return roomList;
    }

    private static bool IsNotSelectedLevel(RoomInfo room, List<string> levelFilter)
    {
        // A null filter means no level filtering. The room must have a string "Level" property.
        return levelFilter != null && !levelFilter.Contains(SceneNames.GetSceneFriendlyName((string)room.CustomProperties["Level"]));
    }

    private static bool IsNotSelectedGameMode(RoomInfo room, List<Enums.GameModeType> gameModeFilter)
    {
        // A null filter means no filtering. Enum.Parse throws if the "GameMode" value is not a
        // name in GameModeType.
        return gameModeFilter != null && !gameModeFilter.Contains((Enums.GameModeType)System.Enum.Parse(typeof(Enums.GameModeType), (string)room.CustomProperties["GameMode"]));
    }

    private static bool IsPrivateMatch(RoomInfo room)
    {
        return !string.IsNullOrEmpty((string)room.CustomProperties["PrivateMatch"]);
    }

    private static bool IsFull(RoomInfo room)
    {
        // Equality is used, so a room is treated as full only when the player count equals the
        // maximum exactly.
        return room.MaxPlayers == room.PlayerCount;
    }
   
    private static bool IsLobby(RoomInfo room)
    {
        return HasAtLeastOneTrueProperty(room, "LobbyRoom");
    }

    private static bool IsNotLobby(RoomInfo room)
    {
        return !HasAtLeastOneTrueProperty(room, "LobbyRoom");
    }
    

    private static bool IsCorrupt(RoomInfo room)
    {
        return HasAtLeastOneTrueProperty(room, "RoomCorrupt");
    }

    private static bool HasAtLeastOneTrueProperty(RoomInfo room, params string[] properties)
    {
        if (properties == null)
        {
            return false;
        }

        // A missing key counts as false. A key that is present must hold a bool, or the cast
        // throws.
        return properties.Any(p => room.CustomProperties.ContainsKey(p) && (bool)room.CustomProperties[p]);
    }

    /// <summary>
    /// Attempts to find a room that is active and open, else create a room if not available.
    /// </summary>
    public static void JoinRandomOrCreateRoom(float searchTime)
    {
        JoinRandomRoom(CreateNewRoom, searchTime);
    }

    /// <summary>
    /// Attempts to find a room that is active and open, else fail.
    /// </summary>
    private static void JoinRandomRoom(Action joinFailed, float searchTime)
    {
        // Stored for the coroutine, which calls it when the search time runs out without finding a
        // room.
        _joinRoomFailed = joinFailed;
        _joinRandomRoomTimer = 0;
        _lastRoomJoinAttemptTime = Time.time;

        if (PhotonNetwork.connected)
        {
            _joinRandomRoomRoutine = GameManager.Instance.StartCoroutine(TryJoinRandomRoomForSeconds(searchTime));
        }
        else
        {
            // Retry connecting to the server
            PhotonConnectionManager.Instance.ReconnectToPhoton(RetryJoinRandomRoom, SceneLoader.LoadBootloader);
        }
    }

    /// <summary>
    /// Retries joining a random room, creating a new room if none is found.
    /// </summary>
    private static void RetryJoinRandomRoom()
    {
        // After a reconnect or a failed join, the search always falls back to creating a new
        // public room.
        _joinRoomFailed = CreateNewRoom;

        if (PhotonNetwork.connected)
        {
            _joinRandomRoomRoutine = GameManager.Instance.StartCoroutine(TryJoinRandomRoomForSeconds(RandomQuerySearchTime));
        }
        else
        {
            // Retry connecting to the server
            PhotonConnectionManager.Instance.ReconnectToPhoton(RetryJoinRandomRoom, SceneLoader.LoadBootloader);
        }
    }

    /// <summary>
    /// Repeated request to join a random room, lasting the specified duration, after the duration has passed, invoke the _joinRoomFailed
    /// </summary>
    private static IEnumerator TryJoinRandomRoomForSeconds(float duration)
    {
        // Any time that has passed since the last attempt counts toward the duration, so a retry
        // does not restart the full search window.
        _joinRandomRoomTimer += Time.time - _lastRoomJoinAttemptTime;

        // How long to wait between checks
        float timeBetweenChecks = .25f;

        while (_joinRandomRoomTimer < duration)
        {
            var roomList = GetFilteredRoomList();
            if (roomList.Count > 0)
            {
                // Try filtering by rooms that aren't about to be done first.
                var notAlmostDoneRoomList = roomList.FindAll((r) =>
                {
                    if (r.CustomProperties.ContainsKey("GameAlmostDone"))
                    {
                        return !(bool)r.CustomProperties["GameAlmostDone"];
                    }
                    return false;
                });

                // if rooms exist, use that filtered list.
                if (notAlmostDoneRoomList.Count > 0)
                {
                    roomList = notAlmostDoneRoomList;
                }
            }

            if (roomList.Count > 0)
            {
                // The handlers are removed and then added again so that each is subscribed exactly
                // once. If the join fails, the search restarts with room creation as the fallback;
                // once joined, JoinedRoom removes the retry.
                PhotonConnectionManager.Instance.PhotonJoinRoomFailed -= RetryJoinRandomRoom;
                PhotonConnectionManager.Instance.PhotonJoinRoomFailed += RetryJoinRandomRoom;
                PhotonConnectionManager.Instance.JoinedRoom -= JoinedRoom;
                PhotonConnectionManager.Instance.JoinedRoom += JoinedRoom;
                RoomInfo room = roomList.RandomValue();
                PhotonConnectionManager.Instance.JoinRoom(room.Name);
                // Cleared so that creating a room cannot also happen after a join has been
                // requested.
                _joinRoomFailed = null;

                _lastRoomJoinAttemptTime = Time.time;
                yield break;
            }

            _joinRandomRoomTimer += timeBetweenChecks;
            yield return new WaitForSeconds(timeBetweenChecks);
        }

        if (_joinRoomFailed != null)
        {
            _joinRoomFailed();
            _joinRoomFailed = null;
        }
    }

    /// <summary>
    /// Checks the Photon Servers for the room name, if it exists, increment a number beside it, and see if that exists as well / etc.
    /// </summary>
    public static string GetUniqueMatchName(string gameName)
    {
        // The pattern matches either the name followed by "(digits)" or the bare name. Escaping
        // lets names containing regex symbols, such as "a+b", match literally.
        string escaped = Regex.Escape(gameName);        //bandit\(\d+\)|bandit //regex matching [gamename](#) or [gamename]
        string pattern = escaped + "\\(\\d+\\)|" + escaped;
        var regex = new Regex(pattern);

        HashSet<int> gameNums = new HashSet<int>();
        bool gameNameExists = false;
        foreach (RoomInfo room in PhotonNetwork.GetRoomList())
        {
            Match m = regex.Match(room.Name);
            // Regex.Match is not anchored, so only a match that starts at index 0 and spans the
            // whole room name counts. This keeps "xGame(2)" or "Game(2)x" from being treated as
            // taken names.
            if (m.Success && m.Index == 0 && m.Length == room.Name.Length)
            {
                gameNameExists = true;
                if (room.Name.Length > gameName.Length)
                {
                    //substring [gamename](#) to get (#)
                    int indexOfOpenPar = gameName.Length + 1;
                    // Removes the name and both parentheses from the length. For "Game(12)" that
                    // is 8 - 4 - 2 = 2, so the substring is "12".
                    int lengthInPar = room.Name.Length - gameName.Length - 2;
                    if (lengthInPar > 0 && indexOfOpenPar + lengthInPar < room.Name.Length)
                    {
                        int num = -1;
                        if (int.TryParse(room.Name.Substring(indexOfOpenPar, lengthInPar), out num))
                        {
                            gameNums.Add(num);
                        }

                    }

                }
            }
        }

        // Picks the lowest positive number not already in use. Existing "Game", "Game(1)" and
        // "Game(3)" give "Game(2)". If no room matches, the name is returned unchanged.
        if (gameNameExists)
        {
            int next = 1;
            while (true)
            {
                //find next int that does not exist
                if (!gameNums.Contains(next))
                {
                    gameName = gameName + "(" + next + ")";
                    break;
                }
                next++;
            }
        }


        return gameName;
    }
}
