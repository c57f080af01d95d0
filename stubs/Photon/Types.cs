// Stand-in for Photon PUN classic: Hashtable, options, room and player data, streams and enums.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Headless;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's Hashtable: a dictionary whose indexer answers null for a missing key.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int capacity) : base(capacity) { }

        public new object this[object key]
        {
            get { return key != null && TryGetValue(key, out var value) ? value : null; }
            set { base[key] = value; }
        }

        public override string ToString() => "{" + string.Join(", ", this.Select(kv => kv.Key + "=" + kv.Value)) + "}";
    }

    public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }
}

/// <summary>Marks a method that PhotonView.RPC may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }

public enum ClientState
{
    PeerCreated, ConnectingToMasterserver, Authenticating, ConnectedToMaster, JoinedLobby,
    Joining, Joined, Leaving, Disconnecting, Disconnected
}

public enum ServerConnection { MasterServer, GameServer, NameServer }

public enum DisconnectCause
{
    ExceptionOnConnect, DisconnectByClientTimeout, DisconnectByServerTimeout, DisconnectByServerLogic,
    InvalidAuthentication, MaxCcuReached, Exception
}

public enum CloudRegionCode { eu, us, asia, jp, au, usw, sa, cae, kr, @in, ru, rue, none }

public enum LobbyType : byte { Default = 0, SqlLobby = 2, AsyncRandomLobby = 3 }

public enum MatchmakingMode : byte { FillRoom = 0, SerialMatching = 1, RandomMatching = 2 }

public enum ViewSynchronization { Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange }

public enum CustomAuthenticationType : byte { Custom = 0, Steam = 1, Facebook = 2, None = byte.MaxValue }

public class TypedLobby
{
    public string Name;
    public LobbyType Type;
    public static readonly TypedLobby Default = new TypedLobby();

    public TypedLobby() { Name = string.Empty; Type = LobbyType.Default; }
    public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }
}

public class AuthenticationValues
{
    public CustomAuthenticationType AuthType { get; set; } = CustomAuthenticationType.None;
    public string AuthGetParameters { get; set; }
    public string UserId { get; set; }

    public AuthenticationValues() { }
    public AuthenticationValues(string userId) { UserId = userId; }

    public virtual void AddAuthParameter(string key, string value)
    {
        string sep = string.IsNullOrEmpty(AuthGetParameters) ? "" : "&";
        AuthGetParameters = string.Format("{0}{1}{2}={3}", AuthGetParameters, sep, Uri.EscapeDataString(key), Uri.EscapeDataString(value ?? ""));
    }

    /// <summary>The value of one parameter added with AddAuthParameter, or null.</summary>
    internal string GetParameter(string key)
    {
        if (string.IsNullOrEmpty(AuthGetParameters)) return null;
        foreach (var pair in AuthGetParameters.Split('&'))
        {
            int eq = pair.IndexOf('=');
            if (eq > 0 && Uri.UnescapeDataString(pair.Substring(0, eq)) == key) return Uri.UnescapeDataString(pair.Substring(eq + 1));
        }
        return null;
    }

    public override string ToString() => string.Format("AuthenticationValues UserId: {0}, GetParameters: {1}", UserId, AuthGetParameters);
}

public class RoomOptions
{
    public bool IsVisible { get; set; } = true;
    public bool IsOpen { get; set; } = true;
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
    public bool PublishUserId { get; set; }
    public bool CleanupCacheOnLeave { get; set; } = true;
}

/// <summary>What a client knows about a room: from the lobby list, or (as Room) the room it is in.</summary>
public class RoomInfo
{
    internal string _name;
    internal byte _maxPlayers;
    internal bool _isOpen = true, _isVisible = true;
    internal int _playerCount;
    internal Hashtable _customProperties = new Hashtable();

    internal RoomInfo(string name) { _name = name; }

    public string Name => _name;
    public int PlayerCount => _playerCount;
    public byte MaxPlayers => _maxPlayers;
    public bool IsOpen => _isOpen;
    public bool IsVisible => _isVisible;
    public Hashtable CustomProperties => _customProperties;

    public override string ToString() => string.Format("Room: '{0}' {1},{2} {3}/{4} players.", _name, _isVisible ? "visible" : "hidden", _isOpen ? "open" : "closed", _playerCount, _maxPlayers);
}

/// <summary>
/// A room as its client sees it. Built with (name, options) it is only a description (used to ask
/// for a room); the room a client is in is PhotonNetwork.room, whose setters go to the server.
/// </summary>
public class Room : RoomInfo
{
    internal Peer _peer;
    internal string[] _propertiesListedInLobby = new string[0];

    public Room(string roomName, RoomOptions options) : base(roomName)
    {
        options = options ?? new RoomOptions();
        _isOpen = options.IsOpen;
        _isVisible = options.IsVisible;
        _maxPlayers = options.MaxPlayers;
        _propertiesListedInLobby = options.CustomRoomPropertiesForLobby ?? new string[0];
        if (options.CustomRoomProperties != null) _customProperties = Wire.CopyTable(options.CustomRoomProperties);
    }

    bool Live => _peer != null && _peer.Room == this;

    public new byte MaxPlayers
    {
        get { return _maxPlayers; }
        set { _maxPlayers = value; if (Live) Server.SetRoomFlags(_peer, null, null, value); }
    }
    public new bool IsOpen
    {
        get { return _isOpen; }
        set { _isOpen = value; if (Live) Server.SetRoomFlags(_peer, value, null, null); }
    }
    public new bool IsVisible
    {
        get { return _isVisible; }
        set { _isVisible = value; if (Live) Server.SetRoomFlags(_peer, null, value, null); }
    }
    public string[] PropertiesListedInLobby => _propertiesListedInLobby;

    /// <summary>Sets room properties (a null value removes the key). With expectedValues the server
    /// applies them only if those keys still hold those values, and nothing changes locally until then.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null) return;
        var props = Wire.CopyTable(propertiesToSet);
        if (!Live)
        {
            Wire.Merge(_customProperties, props);
            return;
        }
        if (expectedValues == null || expectedValues.Count == 0) Wire.Merge(_customProperties, props);
        Server.SetRoomProperties(_peer, props, expectedValues == null ? null : Wire.CopyTable(expectedValues));
    }
}

/// <summary>A player in a room, as one client sees it. Equal to another PhotonPlayer with the same ID.</summary>
public class PhotonPlayer : IEquatable<PhotonPlayer>
{
    internal readonly Peer _peer;
    internal int _id;
    internal string _nickName = "";

    internal PhotonPlayer(Peer peer, int id, string nickName)
    {
        _peer = peer;
        _id = id;
        _nickName = nickName ?? "";
    }

    public int ID => _id;
    public string UserId { get; internal set; }
    public bool IsLocal => _peer != null && _peer.LocalPlayer == this;
    public bool isLocal => IsLocal;
    public bool IsMasterClient => _peer != null && _peer.Room != null && _peer.MasterId == _id;
    public bool IsInactive => false;
    public Hashtable CustomProperties { get; internal set; } = new Hashtable();

    public string NickName
    {
        get { return _nickName; }
        set
        {
            if (!IsLocal) { UnityEngine.Debug.LogError("Error: Cannot set the NickName of a remote player!"); return; }
            if (_nickName == (value ?? "")) return;
            _nickName = value ?? "";
            if (_peer.Room != null) Server.SetNickName(_peer, _nickName);
        }
    }

    /// <summary>Custom properties plus the nick name under key (byte)255.</summary>
    public Hashtable AllProperties
    {
        get
        {
            var all = Wire.CopyTable(CustomProperties);
            all[(byte)255] = _nickName;
            return all;
        }
    }

    /// <summary>Sets this player's properties (a null value removes the key); in a room the change
    /// goes to every client, which then calls OnPhotonPlayerPropertiesChanged.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null) return;
        var props = Wire.CopyTable(propertiesToSet);
        bool inRoom = _peer != null && _peer.Room != null && _peer.Players.ContainsKey(_id);
        if (!inRoom)
        {
            if (IsLocal) Wire.Merge(CustomProperties, props);
            return;
        }
        if (expectedValues == null || expectedValues.Count == 0) Wire.Merge(CustomProperties, props);
        Server.SetPlayerProperties(_peer, _id, props, expectedValues == null ? null : Wire.CopyTable(expectedValues));
    }

    /// <summary>The player with this ID in the local client's room, or null.</summary>
    public static PhotonPlayer Find(int ID) => Server.Game.FindPlayer(ID);

    public bool Equals(PhotonPlayer other) => !(other is null) && other._id == _id;
    public override bool Equals(object obj) => Equals(obj as PhotonPlayer);
    public override int GetHashCode() => _id;
    public override string ToString() => string.Format("#{0:00} '{1}'{2}", _id, _nickName, IsMasterClient ? "(master)" : "");
}

/// <summary>Who sent a message, when (server time) and to which view.</summary>
public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;
    readonly double _timestamp;

    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        _timestamp = timestamp;
        photonView = view;
    }

    public double timestamp => _timestamp;

    public override string ToString() => string.Format("[PhotonMessageInfo: Sender='{0}' Senttime={1}]", sender, timestamp);
}

/// <summary>The values one OnPhotonSerializeView writes and the copies on other clients read, in order.</summary>
public class PhotonStream
{
    readonly List<object> _data;
    readonly bool _write;
    int _read;

    public PhotonStream(bool write, object[] incomingData)
    {
        _write = write;
        _data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting => _write;
    public bool isReading => !_write;
    public int Count => _data.Count;

    public void SendNext(object obj)
    {
        if (!_write) { UnityEngine.Debug.LogError("Error: you cannot write/send to this stream as you're reading it."); return; }
        _data.Add(obj);
    }

    public object ReceiveNext()
    {
        if (_write) { UnityEngine.Debug.LogError("Error: you cannot read this stream that you are writing!"); return null; }
        return _read < _data.Count ? _data[_read++] : null;
    }

    /// <summary>Writes the value when writing, replaces it with the next value when reading.</summary>
    public void Serialize<T>(ref T value)
    {
        if (_write) _data.Add(value);
        else if (_read < _data.Count) value = (T)_data[_read++];
    }

    public object[] ToArray() => _data.ToArray();
}
