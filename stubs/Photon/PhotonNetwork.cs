// Stand-in for Photon PUN classic: PhotonNetwork, the game's client of the in-process server (see Server.cs).
using System;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Headless;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PhotonNetwork
{
    /// <summary>Room property that holds the master client's scene (automaticallySyncScene).</summary>
    internal const string CurrentSceneProperty = "curScn";

    static Peer Me => Photon.Headless.Server.Game;

    #region Settings
    public static string gameVersion { get; set; }
    public static AuthenticationValues AuthValues { get; set; }
    public static bool autoJoinLobby { get; set; } = true;
    public static bool automaticallySyncScene { get; set; }
    public static bool isMessageQueueRunning { get; set; } = true;
    public static int sendRate { get; set; } = 20;
    public static int sendRateOnSerialize { get; set; } = 10;

    internal static void ResetSettings()
    {
        gameVersion = null;
        AuthValues = null;
        autoJoinLobby = true;
        automaticallySyncScene = false;
        isMessageQueueRunning = true;
        sendRate = 20;
        sendRateOnSerialize = 10;
    }
    #endregion

    #region Connection
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (Me.State != ClientState.PeerCreated && Me.State != ClientState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + Me.State);
            return false;
        }
        PhotonNetwork.gameVersion = gameVersion;
        Me.State = ClientState.ConnectingToMasterserver;
        Photon.Headless.Server.Connect(Me, null);
        return true;
    }

    /// <summary>
    /// This stub ignores the region argument in this method and in ConnectToBestCloudServer below,
    /// and both connect exactly as ConnectUsingSettings does. PUN connects to the Photon Cloud
    /// region that is named or pinged as best.
    /// </summary>
    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion) => ConnectUsingSettings(gameVersion);

    public static bool ConnectToBestCloudServer(string gameVersion) => ConnectUsingSettings(gameVersion);

    /// <summary>Connects again with the last settings (after a disconnect).</summary>
    public static bool Reconnect() => ConnectUsingSettings(gameVersion);

    /// <summary>Connects again and joins the last room again.</summary>
    public static bool ReconnectAndRejoin()
    {
        // Here a rejoin is an ordinary join of the last room by name, so the client gets a new
        // actor number and needs no player time-to-live. In PUN a rejoin takes back the same
        // inactive actor, which the room must still keep.
        if (string.IsNullOrEmpty(Me.LastRoomName) || (Me.State != ClientState.Disconnected && Me.State != ClientState.PeerCreated))
        {
            Debug.LogWarning("ReconnectAndRejoin() failed: there is no room to rejoin, or the client is not disconnected.");
            return false;
        }
        Me.State = ClientState.ConnectingToMasterserver;
        Photon.Headless.Server.Connect(Me, Me.LastRoomName);
        return true;
    }

    public static void Disconnect()
    {
        if (Me.State == ClientState.PeerCreated || Me.State == ClientState.Disconnected) return;
        Me.State = ClientState.Disconnecting;
        Photon.Headless.Server.Disconnect(Me, null);
    }

    public static bool connected => !(Me.State == ClientState.PeerCreated || Me.State == ClientState.Disconnected || Me.State == ClientState.Disconnecting || connecting);
    public static bool connecting => Me.State == ClientState.ConnectingToMasterserver || Me.State == ClientState.Authenticating;
    public static bool connectedAndReady => Me.State == ClientState.ConnectedToMaster || Me.State == ClientState.JoinedLobby || Me.State == ClientState.Joined;
    public static ClientState connectionStateDetailed => Me.State;

    public static ConnectionState connectionState
    {
        get
        {
            if (connecting) return ConnectionState.Connecting;
            if (Me.State == ClientState.Disconnecting) return ConnectionState.Disconnecting;
            if (Me.State == ClientState.PeerCreated || Me.State == ClientState.Disconnected) return ConnectionState.Disconnected;
            return ConnectionState.Connected;
        }
    }

    public static ServerConnection Server =>
        Me.State == ClientState.Joining || Me.State == ClientState.Joined || Me.State == ClientState.Leaving ? ServerConnection.GameServer : ServerConnection.MasterServer;

    public static bool insideLobby => Me.InLobby && Me.State == ClientState.JoinedLobby;
    public static bool inRoom => Me.State == ClientState.Joined && Me.Room != null;

    /// <summary>The server's clock in seconds, the same for every client.</summary>
    public static double time => Photon.Headless.Server.Time;
    public static int ServerTimestamp => (int)(Photon.Headless.Server.Time * 1000);

    public static int countOfRooms => Photon.Headless.Server.Rooms.Count;
    public static int countOfPlayers => Photon.Headless.Server.Peers.Count(p => p.SrvConnected);
    #endregion

    #region Lobby and matchmaking
    public static bool JoinLobby() => JoinLobby(TypedLobby.Default);

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (Me.State != ClientState.ConnectedToMaster)
        {
            Debug.LogError("JoinLobby() failed. Client must be connected to the master server and not in a room. Current state: " + Me.State);
            return false;
        }
        Photon.Headless.Server.JoinLobby(Me);
        return true;
    }

    public static bool LeaveLobby()
    {
        if (!insideLobby) return false;
        Photon.Headless.Server.LeaveLobby(Me);
        return true;
    }

    /// <summary>The rooms listed in the lobby (visible ones), with only their lobby properties; empty outside the lobby.</summary>
    public static RoomInfo[] GetRoomList() => insideLobby ? Photon.Headless.Server.RoomList() : new RoomInfo[0];

    static bool CanMatchmake(string operation)
    {
        if (Me.ReadyForMatchmaking) return true;
        Debug.LogError(operation + " failed. Client is not on the master server or not yet ready to call operations. Current state: " + Me.State);
        return false;
    }

    public static bool CreateRoom(string roomName) => CreateRoom(roomName, null, null, null);

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) => CreateRoom(roomName, roomOptions, typedLobby, null);

    /// <summary>
    /// The typedLobby and expectedUsers arguments are ignored by this stub, here and in the join
    /// calls below, and so is JoinRandomRoom's sqlLobbyFilter. PUN uses them to list the room in
    /// that lobby, to filter the matchmaking, and to reserve slots for those users.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers)
    {
        if (!CanMatchmake("CreateRoom")) return false;
        Me.State = ClientState.Joining;
        Photon.Headless.Server.CreateRoom(Me, roomName, roomOptions);
        return true;
    }

    public static bool JoinRoom(string roomName) => JoinRoom(roomName, null);

    public static bool JoinRoom(string roomName, string[] expectedUsers)
    {
        if (!CanMatchmake("JoinRoom")) return false;
        if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinRoom failed. A roomname is required."); return false; }
        Me.State = ClientState.Joining;
        Photon.Headless.Server.JoinRoom(Me, roomName);
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) => JoinOrCreateRoom(roomName, roomOptions, typedLobby, null);

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers)
    {
        if (!CanMatchmake("JoinOrCreateRoom")) return false;
        if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinOrCreateRoom failed. A roomname is required."); return false; }
        Me.State = ClientState.Joining;
        Photon.Headless.Server.JoinOrCreateRoom(Me, roomName, roomOptions);
        return true;
    }

    public static bool JoinRandomRoom() => JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, null, null);

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers) =>
        JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, MatchmakingMode.FillRoom, null, null);

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        if (!CanMatchmake("JoinRandomRoom")) return false;
        Me.State = ClientState.Joining;
        Photon.Headless.Server.JoinRandomRoom(Me, expectedCustomRoomProperties == null ? null : Wire.CopyTable(expectedCustomRoomProperties), expectedMaxPlayers, matchingType);
        return true;
    }

    /// <summary>
    /// The becomeInactive argument is ignored in this stub, which has no player time-to-live, so
    /// leaving always removes the actor. In PUN it lets the player stay in the room as inactive
    /// while PlayerTTL allows.
    /// </summary>
    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (!inRoom)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() failed: not in a room. Current state: " + Me.State);
            return false;
        }
        Me.State = ClientState.Leaving;
        Photon.Headless.Server.LeaveRoom(Me);
        return true;
    }
    #endregion

    #region Room and players
    public static Room room => inRoom ? Me.Room : null;

    /// <summary>The local player; it exists (with ID -1) before the client joins a room.</summary>
    public static PhotonPlayer player => Me.LocalPlayer;

    public static string playerName
    {
        get { return Me.LocalPlayer.NickName; }
        set { Me.LocalPlayer.NickName = value; }
    }

    public static PhotonPlayer[] playerList => inRoom ? Me.Players.Values.OrderBy(p => p.ID).ToArray() : new PhotonPlayer[0];
    public static PhotonPlayer[] otherPlayers => playerList.Where(p => !p.IsLocal).ToArray();
    public static PhotonPlayer masterClient => inRoom ? Me.FindPlayer(Me.MasterId) : null;
    public static bool isMasterClient => inRoom && Me.MasterId == Me.LocalPlayer.ID;

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (!isMasterClient || masterClientPlayer == null) return false;
        Photon.Headless.Server.SetMasterClient(Me, masterClientPlayer.ID);
        return true;
    }

    public static void SetPlayerCustomProperties(Hashtable customProperties)
    {
        if (customProperties == null)
        {
            customProperties = new Hashtable();
            foreach (var key in player.CustomProperties.Keys) customProperties[key] = null;
        }
        player.SetCustomProperties(customProperties);
    }

    /// <summary>Loads a scene; the master client's scene is also loaded by the others (automaticallySyncScene).</summary>
    public static void LoadLevel(string levelName)
    {
        if (automaticallySyncScene && isMasterClient)
            room.SetCustomProperties(new Hashtable { { CurrentSceneProperty, levelName } });
        LoadSceneAndPauseQueue(levelName);
    }

    /// <summary>Network messages wait while the scene loads, so that no object lands in the old scene.</summary>
    internal static void LoadSceneAndPauseQueue(string levelName)
    {
        isMessageQueueRunning = false;
        UnityEngine.Events.UnityAction<Scene, LoadSceneMode> resume = null;
        resume = (scene, mode) => { SceneManager.sceneLoaded -= resume; isMessageQueueRunning = true; };
        SceneManager.sceneLoaded += resume;
        SceneManager.LoadScene(levelName);
    }
    #endregion

    #region Instantiation
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group) =>
        Instantiate(prefabName, position, rotation, group, null);

    /// <summary>Instantiates a Resources prefab with a PhotonView on every client of the room; the
    /// copies get the same view ids, this player as owner, and OnPhotonInstantiate.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!inRoom)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + Me.State);
            return null;
        }
        return (GameObject)Me.NetworkInstantiate(prefabName, position, rotation, group, data, false);
    }

    /// <summary>Like Instantiate, for the master client: the object belongs to the room (scene view ids, owner 0).</summary>
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
            return null;
        }
        return (GameObject)Me.NetworkInstantiate(prefabName, position, rotation, group, data, true);
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView == null) { Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null."); return; }
        Destroy(targetView.gameObject);
    }

    /// <summary>Destroys a networked object here and on every other client (owner or master client only).</summary>
    public static void Destroy(GameObject targetGo)
    {
        var view = targetGo == null ? null : targetGo.GetComponent<PhotonView>();
        if (view == null)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo);
            return;
        }
        var ids = targetGo.GetComponentsInChildren<PhotonView>(true).Select(v => v.viewID).ToArray();
        if (!inRoom)
        {
            Me.DestroyHere(targetGo, ids);
            return;
        }
        if (!view.isMine && !isMasterClient)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + view);
            return;
        }
        Me.DestroyHere(targetGo, ids);
        Photon.Headless.Server.Destroy(Me, ids);
    }

    public static int AllocateViewID()
    {
        if (!inRoom)
        {
            Debug.LogError("AllocateViewID() failed: the client is not in a room.");
            return 0;
        }
        return Me.AllocateViewId(player.ID);
    }
    #endregion
}
