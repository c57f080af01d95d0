using System;
using ExitGames.Client.Photon;
using Snails;
using UnityEngine;
using Utils;

/// <summary>
/// The game's link to Photon, kept across scenes. A copy brought in again by the first scene is
/// destroyed, so the token survives a return to the start. It connects with Photon's custom
/// authentication (the PlayFab id and the token PlayFabLogin stores), runs the room requests, and
/// passes PUN's callbacks on as events.
/// </summary>
public class PhotonConnectionManager : PersistentMonoBehaviourSingleton<PhotonConnectionManager>
{
    /// <summary>
    /// Set by PlayFabLogin after each login; Photon's custom authentication takes it with the
    /// PlayFab id.
    /// </summary>
    public string PhotonCustomAuthenticationToken { get; set; }

    #region Events

    public event Action<Room> JoinedRoom;
    public event Action LeftRoom;
    public event Action<Room> CreatedRoom;
    public event Action PhotonJoinRoomFailed;
    public event Action PhotonCreateRoomFailed;
    public event Action<PhotonPlayer> PhotonPlayerConnected;
    public event Action<PhotonPlayer> PhotonPlayerDisconnected;
    /// <summary>
    /// A player's custom properties changed (the local player's too).
    /// </summary>
    public event Action<PhotonPlayer> PhotonPlayerSettingsChanged;
    /// <summary>
    /// The connection was lost after it had been made; a failed connect reports to its caller
    /// instead.
    /// </summary>
    public event Action DisconnectedFromPhoton;

    #endregion

    private Action _onConnected;
    private Action<string> _onConnectFailed;
    private bool _isConnecting;
    private bool _wasConnected;
    private bool _leaveWhenJoined;

    /// <summary>
    /// True while in a room, and while a join or create is still on its way.
    /// </summary>
    public bool IsJoiningOrHasJoinedRoom
    {
        get { return PhotonNetwork.inRoom || PhotonNetwork.connectionStateDetailed == ClientState.Joining; }
    }

    #region Connection

    /// <summary>
    /// Connects to Photon unless already connected, then calls onReconnected once the room list
    /// can be read; onFailed gets the reason otherwise. A second call while connecting replaces
    /// the callbacks.
    /// </summary>
    public void ReconnectToPhoton(Action onReconnected, Action<string> onFailed)
    {
        if (PhotonNetwork.connectedAndReady && (PhotonNetwork.insideLobby || PhotonNetwork.inRoom))
        {
            if (onReconnected != null)
            {
                onReconnected();
            }
            return;
        }

        _onConnected = onReconnected;
        _onConnectFailed = onFailed;
        if (_isConnecting)
        {
            return;
        }

        if (string.IsNullOrEmpty(PhotonCustomAuthenticationToken) || string.IsNullOrEmpty(LoginManager.UserId))
        {
            FinishConnect("Not logged in.");
            return;
        }

        _isConnecting = true;
        if (PhotonNetwork.connected)
        {
            // Connected but outside the lobby, where the room list is.
            if (!PhotonNetwork.JoinLobby())
            {
                FinishConnect("Could not join Photon's lobby.");
            }
            return;
        }

        AuthenticationValues authValues = new AuthenticationValues(LoginManager.UserId);
        authValues.AuthType = CustomAuthenticationType.Custom;
        authValues.AddAuthParameter("username", LoginManager.UserId);
        authValues.AddAuthParameter("token", PhotonCustomAuthenticationToken);
        PhotonNetwork.AuthValues = authValues;
        PhotonNetwork.autoJoinLobby = true;
        if (UserManager.CurrentUser != null && !string.IsNullOrEmpty(UserManager.CurrentUser.GamerTag))
        {
            // Match statistics are kept by nickname and looked up by gamer tag.
            PhotonNetwork.playerName = UserManager.CurrentUser.GamerTag;
        }

        if (!PhotonNetwork.ConnectUsingSettings(GameManager.PhotonNetworkGameVersion))
        {
            FinishConnect("Could not start connecting to Photon.");
        }
    }

    /// <summary>
    /// Calls the waiting callback: success when error is null.
    /// </summary>
    private void FinishConnect(string error)
    {
        _isConnecting = false;
        Action onConnected = _onConnected;
        Action<string> onFailed = _onConnectFailed;
        _onConnected = null;
        _onConnectFailed = null;

        if (error == null)
        {
            if (onConnected != null)
            {
                onConnected();
            }
        }
        else
        {
            Debug.LogWarning("[PhotonConnectionManager] " + error);
            if (onFailed != null)
            {
                onFailed(error);
            }
        }
    }

    #endregion

    #region Rooms

    public void JoinRoom(string roomName)
    {
        _leaveWhenJoined = false;
        if (!PhotonNetwork.JoinRoom(roomName))
        {
            RaisePhotonJoinRoomFailed();
        }
    }

    /// <summary>
    /// Joins the named room, or creates it with roomConfig's options when it does not exist.
    /// </summary>
    public void JoinOrCreateRoom(string roomName, Room roomConfig)
    {
        _leaveWhenJoined = false;
        if (!PhotonNetwork.JoinOrCreateRoom(roomName, ToRoomOptions(roomConfig), TypedLobby.Default))
        {
            RaisePhotonJoinRoomFailed();
        }
    }

    /// <summary>
    /// Creates the room described by room: its name, flags, player limit and properties.
    /// </summary>
    public void CreateRoom(Room room)
    {
        _leaveWhenJoined = false;
        if (!PhotonNetwork.CreateRoom(room.Name, ToRoomOptions(room), TypedLobby.Default))
        {
            if (PhotonCreateRoomFailed != null)
            {
                PhotonCreateRoomFailed();
            }
        }
    }

    /// <summary>
    /// Leaves the room; a join still on its way is left as soon as it completes. LeftRoom follows
    /// either way.
    /// </summary>
    public void LeaveRoom()
    {
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
        else if (PhotonNetwork.connectionStateDetailed == ClientState.Joining)
        {
            _leaveWhenJoined = true;
        }
    }

    private static RoomOptions ToRoomOptions(Room room)
    {
        RoomOptions options = new RoomOptions();
        options.IsOpen = room.IsOpen;
        options.IsVisible = room.IsVisible;
        options.MaxPlayers = room.MaxPlayers;
        options.CustomRoomProperties = room.CustomProperties;
        options.CustomRoomPropertiesForLobby = room.PropertiesListedInLobby;
        // Each player's authenticated UserId (its PlayFab id) is what the admin weapon is checked against.
        options.PublishUserId = true;
        return options;
    }

    private void RaisePhotonJoinRoomFailed()
    {
        if (PhotonJoinRoomFailed != null)
        {
            PhotonJoinRoomFailed();
        }
    }

    #endregion

    #region Photon Callbacks

    private void OnJoinedLobby()
    {
        _wasConnected = true;
        if (_isConnecting)
        {
            FinishConnect(null);
        }
    }

    private void OnCustomAuthenticationFailed(string debugMessage)
    {
        if (_isConnecting)
        {
            FinishConnect(debugMessage);
        }
    }

    private void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        if (_isConnecting)
        {
            FinishConnect("Failed to connect to Photon: " + cause);
        }
    }

    private void OnDisconnectedFromPhoton()
    {
        if (_isConnecting)
        {
            FinishConnect("Disconnected from Photon.");
        }
        if (_wasConnected)
        {
            _wasConnected = false;
            if (DisconnectedFromPhoton != null)
            {
                DisconnectedFromPhoton();
            }
        }
    }

    private void OnCreatedRoom()
    {
        if (CreatedRoom != null && !_leaveWhenJoined)
        {
            CreatedRoom(PhotonNetwork.room);
        }
    }

    private void OnJoinedRoom()
    {
        if (_leaveWhenJoined)
        {
            // The player quit while the join was on its way.
            _leaveWhenJoined = false;
            PhotonNetwork.LeaveRoom();
            return;
        }
        if (JoinedRoom != null)
        {
            JoinedRoom(PhotonNetwork.room);
        }
    }

    private void OnLeftRoom()
    {
        if (LeftRoom != null)
        {
            LeftRoom();
        }
    }

    private void OnPhotonJoinRoomFailed(object[] codeAndMessage)
    {
        if (_leaveWhenJoined)
        {
            // Nothing to leave: the quitter hears that the room is left.
            _leaveWhenJoined = false;
            OnLeftRoom();
            return;
        }
        RaisePhotonJoinRoomFailed();
    }

    private void OnPhotonCreateRoomFailed(object[] codeAndMessage)
    {
        if (_leaveWhenJoined)
        {
            _leaveWhenJoined = false;
            OnLeftRoom();
            return;
        }
        if (PhotonCreateRoomFailed != null)
        {
            PhotonCreateRoomFailed();
        }
    }

    private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (PhotonPlayerConnected != null)
        {
            PhotonPlayerConnected(newPlayer);
        }
    }

    private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        if (PhotonPlayerDisconnected != null)
        {
            PhotonPlayerDisconnected(otherPlayer);
        }
    }

    private void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;
        if (player != null && PhotonPlayerSettingsChanged != null)
        {
            PhotonPlayerSettingsChanged(player);
        }
    }

    #endregion
}
