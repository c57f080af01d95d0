// Stand-in for the Photon server (PUN classic): an in-process server with rooms, actors and buffered events, and the clients' side of it.
using System;
using IEnumerator = System.Collections.IEnumerator;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.SceneManagement;

namespace Photon.Headless
{
    #region Server side

    internal sealed class Actor
    {
        public int Id;
        public Peer Peer;
        public string NickName;
        public string UserId;
        public Hashtable Props;
    }

    internal abstract class NetEvent
    {
        public int SenderId;
        public double Time;
    }

    internal sealed class RpcEvent : NetEvent
    {
        public int ViewId;
        public string Method;
        public object[] Args;
    }

    internal sealed class InstantiateEvent : NetEvent
    {
        public string Prefab;
        public Vector3 Position;
        public Quaternion Rotation;
        public byte Group;
        public int[] ViewIds;
        public int OwnerId;
        public object[] Data;
    }

    internal sealed class ServerRoom
    {
        public string Name;
        public byte MaxPlayers;
        public bool IsOpen = true, IsVisible = true, PublishUserId, Cleanup = true;
        public Hashtable Props = new Hashtable();
        public string[] LobbyKeys = new string[0];
        public readonly List<Actor> Actors = new List<Actor>();
        public readonly List<NetEvent> Buffer = new List<NetEvent>();
        public int NextActorId = 1;
        public int MasterId;

        public bool IsFull => MaxPlayers > 0 && Actors.Count >= MaxPlayers;

        public RoomInfo ToInfo()
        {
            var info = new RoomInfo(Name) { _maxPlayers = MaxPlayers, _isOpen = IsOpen, _isVisible = IsVisible, _playerCount = Actors.Count };
            foreach (var key in LobbyKeys)
                if (Props.ContainsKey(key)) info._customProperties[key] = Wire.Copy(Props[key]);
            return info;
        }
    }

    /// <summary>The server: rooms and connected clients. Every change is made here at once and reaches
    /// the clients as messages; the game's client reads its messages on the next frame.</summary>
    internal static class Server
    {
        const short GameIdAlreadyExists = 32766, GameFull = 32765, GameClosed = 32764, NoRandomMatchFound = 32760, GameDoesNotExist = 32758;

        public static readonly Dictionary<string, ServerRoom> Rooms = new Dictionary<string, ServerRoom>();
        public static readonly List<Peer> Peers = new List<Peer>();
        public static Peer Game;
        static float _start;
        static bool _barrier;
        static double _lastSerialize;

        static Server() { Reset(); }

        public static double Time => UnityEngine.Time.realtimeSinceStartup - _start;

        public static void Reset()
        {
            Engine.FrameUpdate -= Tick;
            Engine.FrameUpdate += Tick;
            Rooms.Clear();
            Peers.Clear();
            Game = new Peer(true);
            Peers.Add(Game);
            _start = UnityEngine.Time.realtimeSinceStartup;
            _lastSerialize = 0;
            PhotonNetwork.ResetSettings();
        }

        /// <summary>Called by the game's client while it reads a join: the rest of its messages wait for the next frame.</summary>
        public static void Barrier() => _barrier = true;

        static void Tick()
        {
            var game = Game;
            if (PhotonNetwork.isMessageQueueRunning)
            {
                int count = game.Inbox.Count;
                _barrier = false;
                while (count-- > 0 && game.Inbox.Count > 0 && game == Game)
                {
                    var message = game.Inbox.Dequeue();
                    try { message(); }
                    catch (Exception e) { Debug.LogException(e); }
                    if (_barrier) break;
                }
                _barrier = false;
            }
            if (game.Room != null && game.Players.Count > 1 && Time - _lastSerialize >= 1.0 / Math.Max(1, PhotonNetwork.sendRateOnSerialize))
            {
                _lastSerialize = Time;
                game.SerializeViews();
            }
        }

        static void PostInRoom(Peer peer, ServerRoom room, Action<Peer> message) =>
            peer.Post(() => { if (peer.RoomKey == room) message(peer); });

        static IEnumerable<Actor> Others(ServerRoom room, Peer from) => room.Actors.Where(a => a.Peer != from).ToArray();

        public static void RoomListChanged()
        {
            foreach (var peer in Peers)
                if (peer.IsGame && peer.SrvInLobby && !peer.ListUpdatePending)
                {
                    peer.ListUpdatePending = true;
                    peer.Post(() => { peer.ListUpdatePending = false; if (peer.InLobby) peer.Call("OnReceivedRoomListUpdate"); });
                }
        }

        public static RoomInfo[] RoomList() => Rooms.Values.Where(r => r.IsVisible && r.IsOpen).Select(r => r.ToInfo()).ToArray();

        #region Connection
        public static void Connect(Peer peer, string rejoinRoom)
        {
            var auth = peer.IsGame ? PhotonNetwork.AuthValues : null;
            // Custom authentication here only checks that a "token" parameter is present and never
            // calls an authentication service. The Photon server hands the values to the
            // configured service and fails or accepts on its answer.
            if (auth != null && auth.AuthType == CustomAuthenticationType.Custom && string.IsNullOrEmpty(auth.GetParameter("token")))
            {
                peer.Post(() => peer.ApplyAuthFailed("Custom authentication failed: no token was given."));
                return;
            }
            if (!Peers.Contains(peer)) Peers.Add(peer);
            peer.SrvConnected = true;
            peer.SrvUserId = auth != null && !string.IsNullOrEmpty(auth.UserId) ? auth.UserId : Guid.NewGuid().ToString();
            bool lobby = peer.IsGame && PhotonNetwork.autoJoinLobby && rejoinRoom == null;
            peer.SrvInLobby = lobby;
            string userId = peer.SrvUserId;
            peer.Post(() => peer.ApplyConnected(userId, lobby));
            if (rejoinRoom != null) JoinRoom(peer, rejoinRoom);
        }

        public static void Disconnect(Peer peer, DisconnectCause? cause)
        {
            if (peer.SrvRoom != null) RemoveActor(peer);
            peer.SrvConnected = false;
            peer.SrvInLobby = false;
            peer.Post(() => peer.ApplyDisconnected(cause));
            if (!peer.IsGame) Peers.Remove(peer);
        }

        public static void JoinLobby(Peer peer)
        {
            peer.SrvInLobby = true;
            peer.Post(() => peer.ApplyBackOnMaster(true));
        }

        public static void LeaveLobby(Peer peer)
        {
            peer.SrvInLobby = false;
            peer.Post(() => { peer.ApplyBackOnMaster(false, false); peer.Call("OnLeftLobby"); });
        }
        #endregion

        #region Matchmaking
        static void Fail(Peer peer, string callback, short code, string message)
        {
            peer.Post(() => peer.ApplyFailure(callback, code, message));
        }

        public static void CreateRoom(Peer peer, string name, RoomOptions options)
        {
            if (string.IsNullOrEmpty(name)) name = Guid.NewGuid().ToString();
            if (Rooms.ContainsKey(name))
            {
                Fail(peer, "OnPhotonCreateRoomFailed", GameIdAlreadyExists, "A game with the specified id already exist.");
                return;
            }
            options = options ?? new RoomOptions();
            var room = new ServerRoom
            {
                Name = name, MaxPlayers = options.MaxPlayers, IsOpen = options.IsOpen, IsVisible = options.IsVisible,
                PublishUserId = options.PublishUserId, Cleanup = options.CleanupCacheOnLeave,
                Props = options.CustomRoomProperties == null ? new Hashtable() : Wire.CopyTable(options.CustomRoomProperties),
                LobbyKeys = options.CustomRoomPropertiesForLobby ?? new string[0]
            };
            foreach (var key in room.Props.Where(kv => kv.Value == null).Select(kv => kv.Key).ToList()) room.Props.Remove(key);
            Rooms[name] = room;
            AddActor(room, peer, true);
        }

        public static void JoinRoom(Peer peer, string name)
        {
            if (!Rooms.TryGetValue(name ?? "", out var room))
                Fail(peer, "OnPhotonJoinRoomFailed", GameDoesNotExist, "Game does not exist");
            else if (!room.IsOpen)
                Fail(peer, "OnPhotonJoinRoomFailed", GameClosed, "Game closed");
            else if (room.IsFull)
                Fail(peer, "OnPhotonJoinRoomFailed", GameFull, "Game full");
            else
                AddActor(room, peer, false);
        }

        public static void JoinOrCreateRoom(Peer peer, string name, RoomOptions options)
        {
            if (!string.IsNullOrEmpty(name) && Rooms.ContainsKey(name)) JoinRoom(peer, name);
            else CreateRoom(peer, name, options);
        }

        public static void JoinRandomRoom(Peer peer, Hashtable expected, byte maxPlayers, MatchmakingMode mode)
        {
            var candidates = Rooms.Values.Where(r => r.IsOpen && r.IsVisible && !r.IsFull
                && (maxPlayers == 0 || r.MaxPlayers == maxPlayers)
                && (expected == null || expected.All(kv => r.LobbyKeys.Contains(kv.Key) && Equals(r.Props[kv.Key], kv.Value)))).ToList();
            if (candidates.Count == 0)
            {
                Fail(peer, "OnPhotonRandomJoinFailed", NoRandomMatchFound, "No match found");
                return;
            }
            var room = mode == MatchmakingMode.RandomMatching ? candidates[UnityEngine.Random.Range(0, candidates.Count)] : candidates[0];
            AddActor(room, peer, false);
        }

        static void AddActor(ServerRoom room, Peer peer, bool created)
        {
            var actor = new Actor
            {
                Id = room.NextActorId++, Peer = peer, NickName = peer.LocalPlayer.NickName, UserId = peer.SrvUserId,
                Props = Wire.CopyTable(peer.LocalPlayer.CustomProperties)
            };
            room.Actors.Add(actor);
            if (room.MasterId == 0) room.MasterId = actor.Id;
            peer.SrvRoom = room;
            peer.SrvActor = actor;
            peer.SrvInLobby = false;

            var snapshot = new JoinSnapshot(room, actor.Id);
            peer.Post(() => peer.ApplyJoin(snapshot, created));
            foreach (var ev in room.Buffer.ToArray()) PostInRoom(peer, room, p => p.Deliver(ev));
            var joined = new ActorSnapshot(actor, room.PublishUserId);
            foreach (var other in Others(room, peer)) PostInRoom(other.Peer, room, p => p.ApplyPlayerJoined(joined));
            RoomListChanged();
        }

        public static void LeaveRoom(Peer peer)
        {
            if (peer.SrvRoom == null) return;
            RemoveActor(peer);
            bool lobby = peer.IsGame && PhotonNetwork.autoJoinLobby;
            peer.SrvInLobby = lobby;
            peer.Post(() => peer.ApplyLeft());
            peer.Post(() => peer.ApplyBackOnMaster(lobby));
        }

        static void RemoveActor(Peer peer)
        {
            var room = peer.SrvRoom;
            var actor = peer.SrvActor;
            peer.SrvRoom = null;
            peer.SrvActor = null;
            room.Actors.Remove(actor);
            // An object made with InstantiateSceneObject is buffered with the master client's
            // actor id as SenderId, so with Cleanup its event leaves the buffer when that client
            // leaves. Later joiners then no longer get the object. PUN caches scene objects for
            // the room as a whole, so they outlast the master client who made them.
            if (room.Cleanup) room.Buffer.RemoveAll(e => e.SenderId == actor.Id);
            if (room.Actors.Count == 0)
            {
                Rooms.Remove(room.Name);
            }
            else
            {
                if (room.MasterId == actor.Id) room.MasterId = room.Actors.Min(a => a.Id);
                int master = room.MasterId;
                bool cleanup = room.Cleanup;
                foreach (var other in room.Actors.ToArray()) PostInRoom(other.Peer, room, p => p.ApplyPlayerLeft(actor.Id, master, cleanup));
            }
            RoomListChanged();
        }
        #endregion

        #region Properties
        static bool Matches(Hashtable current, Hashtable expected) =>
            expected == null || expected.All(kv => Equals(current[kv.Key], kv.Value));

        public static void SetRoomProperties(Peer peer, Hashtable props, Hashtable expected)
        {
            var room = peer.SrvRoom;
            if (room == null) return;
            if (!Matches(room.Props, expected))
            {
                peer.Post(() => Debug.LogWarning("SetCustomProperties failed: the room's properties do not match the expected values."));
                return;
            }
            Wire.Merge(room.Props, props);
            foreach (var actor in room.Actors.ToArray()) PostInRoom(actor.Peer, room, p => p.ApplyRoomProperties(props));
            if (props.Keys.Any(k => room.LobbyKeys.Contains(k))) RoomListChanged();
        }

        public static void SetPlayerProperties(Peer peer, int actorId, Hashtable props, Hashtable expected)
        {
            var room = peer.SrvRoom;
            var target = room?.Actors.FirstOrDefault(a => a.Id == actorId);
            if (target == null) return;
            if (!Matches(target.Props, expected))
            {
                peer.Post(() => Debug.LogWarning("SetCustomProperties failed: the player's properties do not match the expected values."));
                return;
            }
            Wire.Merge(target.Props, props);
            foreach (var actor in room.Actors.ToArray()) PostInRoom(actor.Peer, room, p => p.ApplyPlayerProperties(actorId, props));
        }

        public static void SetNickName(Peer peer, string nickName)
        {
            var room = peer.SrvRoom;
            if (room == null) return;
            int id = peer.SrvActor.Id;
            peer.SrvActor.NickName = nickName;
            foreach (var other in Others(room, peer)) PostInRoom(other.Peer, room, p => p.ApplyNickName(id, nickName));
        }

        public static void SetRoomFlags(Peer peer, bool? open, bool? visible, byte? maxPlayers)
        {
            var room = peer.SrvRoom;
            if (room == null) return;
            if (open.HasValue) room.IsOpen = open.Value;
            if (visible.HasValue) room.IsVisible = visible.Value;
            if (maxPlayers.HasValue) room.MaxPlayers = maxPlayers.Value;
            bool o = room.IsOpen, v = room.IsVisible;
            byte m = room.MaxPlayers;
            foreach (var other in Others(room, peer)) PostInRoom(other.Peer, room, p => p.ApplyRoomFlags(o, v, m));
            RoomListChanged();
        }

        public static void SetMasterClient(Peer peer, int actorId)
        {
            var room = peer.SrvRoom;
            if (room == null || room.MasterId != peer.SrvActor.Id || room.Actors.All(a => a.Id != actorId)) return;
            room.MasterId = actorId;
            foreach (var actor in room.Actors.ToArray()) PostInRoom(actor.Peer, room, p => p.ApplyMasterClient(actorId));
        }
        #endregion

        #region Views
        public enum Route { Others, All, Master, Player }

        public static void Rpc(Peer peer, RpcEvent ev, Route route, int targetActor, bool buffered)
        {
            var room = peer.SrvRoom;
            if (room == null) return;
            if (buffered) room.Buffer.Add(ev);
            foreach (var actor in room.Actors.ToArray())
            {
                bool send = route == Route.All || (route == Route.Others && actor.Peer != peer)
                    || (route == Route.Master && actor.Id == room.MasterId) || (route == Route.Player && actor.Id == targetActor);
                if (send) PostInRoom(actor.Peer, room, p => p.Deliver(ev));
            }
        }

        public static void Instantiate(Peer peer, InstantiateEvent ev)
        {
            var room = peer.SrvRoom;
            if (room == null) return;
            room.Buffer.Add(ev);
            foreach (var other in Others(room, peer)) PostInRoom(other.Peer, room, p => p.Deliver(ev));
        }

        public static void Destroy(Peer peer, int[] viewIds)
        {
            var room = peer.SrvRoom;
            if (room == null) return;
            room.Buffer.RemoveAll(e => (e is InstantiateEvent ie && ie.ViewIds.Intersect(viewIds).Any()) || (e is RpcEvent re && viewIds.Contains(re.ViewId)));
            foreach (var other in Others(room, peer)) PostInRoom(other.Peer, room, p => p.ApplyDestroy(viewIds));
        }

        public static void TransferOwnership(Peer peer, int viewId, int ownerId)
        {
            var room = peer.SrvRoom;
            if (room == null) return;
            foreach (var other in Others(room, peer)) PostInRoom(other.Peer, room, p => p.ApplyOwner(viewId, ownerId));
        }

        public static void Serialize(Peer peer, int viewId, object[] data)
        {
            var room = peer.SrvRoom;
            if (room == null) return;
            int sender = peer.SrvActor.Id;
            double time = Time;
            foreach (var other in Others(room, peer)) PostInRoom(other.Peer, room, p => p.ApplySerialize(sender, viewId, data, time));
        }
        #endregion
    }

    internal sealed class ActorSnapshot
    {
        public readonly int Id;
        public readonly string NickName, UserId;
        public readonly Hashtable Props;

        public ActorSnapshot(Actor actor, bool publishUserId)
        {
            Id = actor.Id;
            NickName = actor.NickName;
            UserId = publishUserId ? actor.UserId : null;
            Props = Wire.CopyTable(actor.Props);
        }
    }

    internal sealed class JoinSnapshot
    {
        public readonly ServerRoom Key;
        public readonly string Name;
        public readonly byte MaxPlayers;
        public readonly bool IsOpen, IsVisible;
        public readonly string[] LobbyKeys;
        public readonly Hashtable Props;
        public readonly int ActorId, MasterId;
        public readonly ActorSnapshot[] Actors;

        public JoinSnapshot(ServerRoom room, int actorId)
        {
            Key = room;
            Name = room.Name;
            MaxPlayers = room.MaxPlayers;
            IsOpen = room.IsOpen;
            IsVisible = room.IsVisible;
            LobbyKeys = room.LobbyKeys;
            Props = Wire.CopyTable(room.Props);
            ActorId = actorId;
            MasterId = room.MasterId;
            Actors = room.Actors.Select(a => new ActorSnapshot(a, room.PublishUserId || a.Id == actorId)).ToArray();
        }
    }

    #endregion

    #region Client side

    /// <summary>One client: the game's own (IsGame) or a simulated remote one. Its fields starting
    /// with Srv are the server's record of it; the others are the client's own view.</summary>
    internal sealed class Peer
    {
        public readonly bool IsGame;
        public RemoteClient Remote;

        public bool SrvConnected, SrvInLobby;
        public string SrvUserId;
        public ServerRoom SrvRoom;
        public Actor SrvActor;

        public ClientState State = ClientState.PeerCreated;
        public bool InLobby;
        public readonly PhotonPlayer LocalPlayer;
        public Room Room;
        public ServerRoom RoomKey;
        public readonly Dictionary<int, PhotonPlayer> Players = new Dictionary<int, PhotonPlayer>();
        public int MasterId;
        public string LastRoomName;
        public readonly Queue<Action> Inbox = new Queue<Action>();
        public bool ListUpdatePending;
        public readonly Dictionary<int, PhotonView> Views = new Dictionary<int, PhotonView>();
        readonly Dictionary<int, GameObject> _instantiated = new Dictionary<int, GameObject>();
        int _lastViewNumber;

        public Peer(bool isGame, string nickName = null)
        {
            IsGame = isGame;
            LocalPlayer = new PhotonPlayer(this, -1, nickName);
        }

        /// <summary>A message from the server: the game's client reads it on the next frame, a remote one at once.</summary>
        public void Post(Action message)
        {
            // A simulated remote peer acts on a message inside the server call that posts it, with
            // no delay at all. Real Photon clients get their messages over the network, some time
            // later.
            if (IsGame) Inbox.Enqueue(message);
            else message();
        }

        public void Call(string callback, params object[] args)
        {
            if (IsGame) Callbacks.SendToAll(callback, args);
        }

        public PhotonPlayer FindPlayer(int id)
        {
            if (Players.TryGetValue(id, out var player)) return player;
            return LocalPlayer.ID == id ? LocalPlayer : null;
        }

        public bool ReadyForMatchmaking => State == ClientState.ConnectedToMaster || State == ClientState.JoinedLobby;

        #region Applying the server's messages
        public void ApplyConnected(string userId, bool lobby)
        {
            LocalPlayer.UserId = userId;
            State = ClientState.ConnectedToMaster;
            Call("OnConnectedToPhoton");
            ApplyBackOnMaster(lobby);
        }

        public void ApplyBackOnMaster(bool lobby, bool announce = true)
        {
            InLobby = lobby;
            State = lobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
            if (!announce) return;
            if (lobby)
            {
                Call("OnJoinedLobby");
                Call("OnReceivedRoomListUpdate");
            }
            else Call("OnConnectedToMaster");
        }

        public void ApplyAuthFailed(string message)
        {
            State = ClientState.Disconnected;
            Call("OnCustomAuthenticationFailed", message);
            Call("OnDisconnectedFromPhoton");
        }

        public void ApplyDisconnected(DisconnectCause? cause)
        {
            if (Room != null) LeaveRoomView();
            State = ClientState.Disconnected;
            InLobby = false;
            if (cause.HasValue) Call("OnConnectionFail", cause.Value);
            Call("OnDisconnectedFromPhoton");
        }

        public void ApplyFailure(string callback, short code, string message)
        {
            if (State == ClientState.Joining) State = InLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
            if (IsGame) Debug.LogWarning(callback + ": " + message);
            else Remote.Failure = message;
            Call(callback, (object)new object[] { code, message });
        }

        public void ApplyJoin(JoinSnapshot s, bool created)
        {
            var room = new Room(s.Name, null)
            {
                _maxPlayers = s.MaxPlayers, _isOpen = s.IsOpen, _isVisible = s.IsVisible,
                _propertiesListedInLobby = s.LobbyKeys, _customProperties = Wire.CopyTable(s.Props), _peer = this
            };
            Room = room;
            RoomKey = s.Key;
            LastRoomName = s.Name;
            Players.Clear();
            LocalPlayer._id = s.ActorId;
            foreach (var a in s.Actors)
            {
                if (a.Id == s.ActorId) { Players[a.Id] = LocalPlayer; continue; }
                Players[a.Id] = new PhotonPlayer(this, a.Id, a.NickName) { UserId = a.UserId, CustomProperties = Wire.CopyTable(a.Props) };
            }
            room._playerCount = Players.Count;
            MasterId = s.MasterId;
            State = ClientState.Joined;
            InLobby = false;
            _lastViewNumber = 0;
            if (!IsGame) return;
            Server.Barrier();
            if (created) Call("OnCreatedRoom");
            Call("OnJoinedRoom");
            if (!created) SyncScene();
        }

        public void ApplyPlayerJoined(ActorSnapshot a)
        {
            var player = new PhotonPlayer(this, a.Id, a.NickName) { UserId = a.UserId, CustomProperties = Wire.CopyTable(a.Props) };
            Players[a.Id] = player;
            Room._playerCount = Players.Count;
            Call("OnPhotonPlayerConnected", player);
        }

        public void ApplyPlayerLeft(int actorId, int masterId, bool cleanup)
        {
            if (!Players.TryGetValue(actorId, out var player)) return;
            Players.Remove(actorId);
            Room._playerCount = Players.Count;
            if (cleanup && IsGame) DestroyObjectsOf(actorId);
            if (cleanup && !IsGame) Remote.PlayerLeft(actorId);
            Call("OnPhotonPlayerDisconnected", player);
            if (masterId != MasterId)
            {
                MasterId = masterId;
                Call("OnMasterClientSwitched", FindPlayer(masterId));
            }
        }

        public void ApplyLeft()
        {
            LeaveRoomView();
            Call("OnLeftRoom");
        }

        void LeaveRoomView()
        {
            foreach (var go in _instantiated.Values.ToList()) if (go != null) UnityEngine.Object.Destroy(go);
            foreach (var pair in Views.ToList()) if (pair.Value == null || pair.Value._networkInstantiated) Views.Remove(pair.Key);
            _instantiated.Clear();
            Room = null;
            RoomKey = null;
            Players.Clear();
            LocalPlayer._id = -1;
            MasterId = 0;
        }

        public void ApplyRoomProperties(Hashtable props)
        {
            Wire.Merge(Room._customProperties, Wire.CopyTable(props));
            Call("OnPhotonCustomRoomPropertiesChanged", Wire.CopyTable(props));
            if (props.ContainsKey(PhotonNetwork.CurrentSceneProperty)) SyncScene();
        }

        public void ApplyPlayerProperties(int actorId, Hashtable props)
        {
            var player = FindPlayer(actorId);
            if (player == null) return;
            Wire.Merge(player.CustomProperties, Wire.CopyTable(props));
            Call("OnPhotonPlayerPropertiesChanged", (object)new object[] { player, Wire.CopyTable(props) });
        }

        public void ApplyNickName(int actorId, string nickName)
        {
            var player = FindPlayer(actorId);
            if (player != null) player._nickName = nickName;
        }

        public void ApplyRoomFlags(bool open, bool visible, byte maxPlayers)
        {
            Room._isOpen = open;
            Room._isVisible = visible;
            Room._maxPlayers = maxPlayers;
        }

        public void ApplyMasterClient(int actorId)
        {
            MasterId = actorId;
            Call("OnMasterClientSwitched", FindPlayer(actorId));
        }

        void SyncScene()
        {
            if (!IsGame || !PhotonNetwork.automaticallySyncScene || Room == null || MasterId == LocalPlayer.ID) return;
            if (Room.CustomProperties[PhotonNetwork.CurrentSceneProperty] is string scene && scene != SceneManager.GetActiveScene().name)
                PhotonNetwork.LoadSceneAndPauseQueue(scene);
        }
        #endregion

        #region Views
        public void Register(PhotonView view)
        {
            if (!IsGame || view._viewId == 0) return;
            if (Views.TryGetValue(view._viewId, out var other) && other != null && !ReferenceEquals(other, view))
                Debug.LogWarning(string.Format("PhotonView ID duplicate found: {0}. The new view on '{1}' replaces the one on '{2}'.", view._viewId, view.name, other.name));
            Views[view._viewId] = view;
        }

        public void Unregister(PhotonView view)
        {
            if (Views.TryGetValue(view._viewId, out var known) && ReferenceEquals(known, view)) Views.Remove(view._viewId);
        }

        public PhotonView FindView(int viewId) => Views.TryGetValue(viewId, out var view) && view != null ? view : null;

        /// <summary>A free view id of this client's range (actor number * 1000 + 1..999).</summary>
        public int AllocateViewId(int ownerRange)
        {
            for (int tries = 0; tries < 999; tries++)
            {
                _lastViewNumber = _lastViewNumber % 999 + 1;
                int id = ownerRange * 1000 + _lastViewNumber;
                if (!Views.ContainsKey(id)) return id;
            }
            throw new InvalidOperationException("AllocateViewID() failed: all view ids of this client are in use.");
        }

        /// <summary>The lowest free scene view id (1..999) not in the given list.</summary>
        public int FreeSceneViewId(ICollection<int> taken = null)
        {
            for (int id = 1; id < 1000; id++)
                if (!Views.ContainsKey(id) && (taken == null || !taken.Contains(id))) return id;
            throw new InvalidOperationException("No free scene view id left.");
        }

        /// <summary>Instantiates a prefab for the room: here (for the game's client), then on every other client.</summary>
        public object NetworkInstantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data, bool sceneObject)
        {
            var prefab = Resources.Load<GameObject>(prefabName);
            if (prefab == null)
            {
                Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
                return null;
            }
            int count = prefab.GetComponentsInChildren<PhotonView>(true).Length;
            if (count == 0)
            {
                Debug.LogError("PhotonNetwork.Instantiate() can only instantiate objects with a PhotonView component. This prefab does not have one: " + prefabName);
                return null;
            }
            var ids = new List<int>();
            for (int i = 0; i < count; i++) ids.Add(sceneObject ? FreeSceneViewId(ids) : AllocateViewId(LocalPlayer.ID));
            var ev = new InstantiateEvent
            {
                SenderId = LocalPlayer.ID, Time = Server.Time, Prefab = prefabName, Position = position, Rotation = rotation,
                Group = group, ViewIds = ids.ToArray(), OwnerId = sceneObject ? 0 : LocalPlayer.ID, Data = (object[])Wire.Out(data)
            };
            object result = IsGame ? (object)InstantiateHere(ev) : ids[0];
            if (!IsGame) Remote.Record(ev, this);
            Server.Instantiate(this, ev);
            return result;
        }

        public void Deliver(NetEvent ev)
        {
            if (ev is RpcEvent rpc) DeliverRpc(rpc);
            else if (ev is InstantiateEvent inst)
            {
                if (IsGame) InstantiateHere(inst);
                else Remote.Record(inst, this);
            }
        }

        GameObject InstantiateHere(InstantiateEvent ev)
        {
            var prefab = Resources.Load<GameObject>(ev.Prefab);
            if (prefab == null)
            {
                Debug.LogError("Failed to Instantiate prefab: " + ev.Prefab + ". Verify the Prefab is in a Resources folder.");
                return null;
            }
            var views = prefab.GetComponentsInChildren<PhotonView>(true);
            if (views.Length != ev.ViewIds.Length)
            {
                Debug.LogError("Failed to Instantiate prefab: " + ev.Prefab + ": it has " + views.Length + " PhotonViews, the event names " + ev.ViewIds.Length + ".");
                return null;
            }
            var data = (object[])Wire.In(ev.Data, this);
            // The prefab's views carry the ids while it is copied, so that Awake on the copy already sees them.
            var saved = views.Select(v => (v._viewId, v.ownerId, v.instantiationData, v.group)).ToArray();
            for (int i = 0; i < views.Length; i++)
            {
                views[i]._viewId = ev.ViewIds[i];
                views[i].ownerId = ev.OwnerId;
                views[i].instantiationData = data;
                views[i].group = ev.Group;
            }
            GameObject go;
            try { go = (GameObject)UnityEngine.Object.Instantiate(prefab, ev.Position, ev.Rotation); }
            finally
            {
                for (int i = 0; i < views.Length; i++)
                    (views[i]._viewId, views[i].ownerId, views[i].instantiationData, views[i].group) = saved[i];
            }
            var copies = go.GetComponentsInChildren<PhotonView>(true);
            for (int i = 0; i < copies.Length && i < ev.ViewIds.Length; i++)
            {
                copies[i]._viewId = ev.ViewIds[i];
                copies[i].ownerId = ev.OwnerId;
                copies[i].instantiationData = data;
                copies[i]._networkInstantiated = true;
                Register(copies[i]);
            }
            _instantiated[ev.ViewIds[0]] = go;
            var info = new PhotonMessageInfo(FindPlayer(ev.SenderId), ev.Time, copies.Length > 0 ? copies[0] : null);
            foreach (var mb in go.GetComponentsInChildren<UnityEngine.MonoBehaviour>(true))
                Callbacks.Invoke(mb, "OnPhotonInstantiate", new object[] { info });
            return go;
        }

        /// <summary>Removes views and their objects here (network destroy, or a player left).</summary>
        public void ApplyDestroy(int[] viewIds)
        {
            if (!IsGame) { Remote.Destroyed(viewIds); return; }
            GameObject root = null;
            foreach (var id in viewIds)
            {
                var view = FindView(id);
                if (view != null && root == null) root = view.gameObject;
                Views.Remove(id);
                _instantiated.Remove(id);
            }
            if (root != null) UnityEngine.Object.Destroy(root);
        }

        void DestroyObjectsOf(int actorId)
        {
            if (!IsGame) return;
            foreach (var pair in _instantiated.ToList())
            {
                var view = FindView(pair.Key);
                if (view == null || view.ownerId != actorId) continue;
                ApplyDestroy(pair.Value.GetComponentsInChildren<PhotonView>(true).Select(v => v._viewId).ToArray());
            }
        }

        public void DestroyHere(GameObject go, int[] viewIds)
        {
            foreach (var id in viewIds) { Views.Remove(id); _instantiated.Remove(id); }
            UnityEngine.Object.Destroy(go);
        }

        public void ApplyOwner(int viewId, int ownerId)
        {
            var view = FindView(viewId);
            if (view != null) view.ownerId = ownerId;
        }

        /// <summary>Sends an RPC the way PUN does: "All" and calls to oneself run here at once (on the
        /// given local view), the rest go through the server.</summary>
        public void SendRpc(PhotonView localView, int viewId, string method, PhotonTargets? targets, PhotonPlayer target, object[] args)
        {
            if (Room == null)
            {
                Debug.LogError("PhotonView.RPC(\"" + method + "\") failed: the client is not in a room.");
                return;
            }
            args = args ?? new object[0];
            var ev = new RpcEvent { SenderId = LocalPlayer.ID, Time = Server.Time, ViewId = viewId, Method = method, Args = (object[])Wire.Out(args) };
            bool here = target != null ? target.ID == LocalPlayer.ID
                : targets == PhotonTargets.All || targets == PhotonTargets.AllBuffered || (targets == PhotonTargets.MasterClient && MasterId == LocalPlayer.ID);
            if (here) RunRpcHere(ev, args, localView);
            if (here && (target != null || targets == PhotonTargets.MasterClient)) return;
            if (viewId == 0)
            {
                Debug.LogError("Illegal view ID: 0. RPC \"" + method + "\" can't be sent to other players (the PhotonView has no viewID).");
                return;
            }
            if (target != null) { Server.Rpc(this, ev, Server.Route.Player, target.ID, false); return; }
            switch (targets.Value)
            {
                case PhotonTargets.All: Server.Rpc(this, ev, Server.Route.Others, 0, false); break;
                case PhotonTargets.AllBuffered: Server.Rpc(this, ev, Server.Route.Others, 0, true); break;
                case PhotonTargets.Others: Server.Rpc(this, ev, Server.Route.Others, 0, false); break;
                case PhotonTargets.OthersBuffered: Server.Rpc(this, ev, Server.Route.Others, 0, true); break;
                case PhotonTargets.MasterClient: Server.Rpc(this, ev, Server.Route.Master, 0, false); break;
                case PhotonTargets.AllViaServer: Server.Rpc(this, ev, Server.Route.All, 0, false); break;
                case PhotonTargets.AllBufferedViaServer: Server.Rpc(this, ev, Server.Route.All, 0, true); break;
            }
        }

        void DeliverRpc(RpcEvent ev) => RunRpcHere(ev, (object[])Wire.In(ev.Args, this), null);

        void RunRpcHere(RpcEvent ev, object[] args, PhotonView localView)
        {
            var sender = FindPlayer(ev.SenderId);
            if (!IsGame)
            {
                Remote.Record(ev, args, sender);
                return;
            }
            var view = localView != null ? localView : FindView(ev.ViewId);
            if (view == null)
            {
                Debug.LogWarning("Received RPC \"" + ev.Method + "\" for viewID " + ev.ViewId + " but this PhotonView does not exist!");
                return;
            }
            Callbacks.RunRpc(view, ev.Method, args, new PhotonMessageInfo(sender, ev.Time, view));
        }

        public void SerializeViews()
        {
            foreach (var view in Views.Values.ToArray())
            {
                if (view == null || !view.gameObject.activeInHierarchy || !view.isMine || view.synchronization == ViewSynchronization.Off) continue;
                var stream = new PhotonStream(true, null);
                var info = new PhotonMessageInfo(LocalPlayer, Server.Time, view);
                foreach (var observed in view.Observed())
                {
                    try { observed.OnPhotonSerializeView(stream, info); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                if (stream.Count > 0) Server.Serialize(this, view.viewID, (object[])Wire.Out(stream.ToArray()));
            }
        }

        public void ApplySerialize(int senderId, int viewId, object[] data, double time)
        {
            if (!IsGame) { Remote.Serialized[viewId] = (object[])Wire.In(data, this); return; }
            var view = FindView(viewId);
            if (view == null || view.isMine) return;
            var stream = new PhotonStream(false, (object[])Wire.In(data, this));
            var info = new PhotonMessageInfo(FindPlayer(senderId), time, view);
            foreach (var observed in view.Observed())
            {
                try { observed.OnPhotonSerializeView(stream, info); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
        #endregion
    }

    /// <summary>Copies of values as they cross the wire; a PhotonPlayer travels as its ID.</summary>
    internal static class Wire
    {
        sealed class PlayerRef { public int Id; }

        static object Map(object value, Func<object, object> leaf)
        {
            switch (value)
            {
                case null: return null;
                case Hashtable table:
                    var copy = new Hashtable(table.Count);
                    foreach (var kv in table) copy[kv.Key] = Map(kv.Value, leaf);
                    return copy;
                case string _: return value;
                case PhotonPlayer[] players: return players.Select(p => leaf(p)).ToArray();
                case PlayerRef[] refs: return refs.Select(r => (PhotonPlayer)leaf(r)).ToArray();
                case Array array:
                    var result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) result.SetValue(Map(array.GetValue(i), leaf), i);
                    return result;
                default: return leaf(value);
            }
        }

        public static object Out(object value) => Map(value, v => v is PhotonPlayer p ? new PlayerRef { Id = p.ID } : v);

        public static object In(object value, Peer to) =>
            Map(value, v => v is PlayerRef r ? (to.FindPlayer(r.Id) ?? new PhotonPlayer(to, r.Id, "")) : v);

        public static object Copy(object value) => Map(value, v => v);

        public static Hashtable CopyTable(Hashtable table) => table == null ? new Hashtable() : (Hashtable)Copy(table);

        /// <summary>Sets each key; a null value removes it.</summary>
        public static void Merge(Hashtable target, Hashtable changes)
        {
            foreach (var kv in changes.ToList())
            {
                if (kv.Value == null) target.Remove(kv.Key);
                else target[kv.Key] = kv.Value;
            }
        }
    }

    /// <summary>PUN's callbacks and RPCs, called by name through reflection as Unity calls its messages.</summary>
    internal static class Callbacks
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly Dictionary<(Type, string), MethodInfo[]> _rpcs = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Methods(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && !list.Any(x => SameSlot(x, m)))
                        list.Add(m);
            return _methods[(type, name)] = list.ToArray();
        }

        /// <summary>True when one overrides the other (so only the most derived is kept).</summary>
        static bool SameSlot(MethodInfo a, MethodInfo b)
        {
            MethodInfo x = a.GetBaseDefinition(), y = b.GetBaseDefinition();
            return x.Module == y.Module && x.MetadataToken == y.MetadataToken;
        }

        static bool Fits(ParameterInfo[] ps, object[] args)
        {
            if (ps.Length != args.Length) return false;
            for (int i = 0; i < ps.Length; i++)
            {
                var t = ps[i].ParameterType;
                if (args[i] == null ? t.IsValueType && Nullable.GetUnderlyingType(t) == null : !t.IsInstanceOfType(args[i])) return false;
            }
            return true;
        }

        static void Run(UnityEngine.MonoBehaviour target, MethodInfo method, object[] args)
        {
            try
            {
                var result = method.Invoke(target, args.Length == 0 ? null : args);
                if (result is IEnumerator routine) target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        /// <summary>Calls the method on one behaviour if it has one that takes these arguments.</summary>
        public static bool Invoke(UnityEngine.MonoBehaviour target, string name, object[] args)
        {
            if (target == null) return false;
            var method = Methods(target.GetType(), name).FirstOrDefault(m => Fits(m.GetParameters(), args));
            if (method == null) return false;
            Run(target, method, args);
            return true;
        }

        /// <summary>Sends a PUN callback to every active MonoBehaviour that has it.</summary>
        public static void SendToAll(string name, object[] args)
        {
            foreach (var mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>()) Invoke(mb, name, args);
        }

        /// <summary>Calls the [PunRPC] methods of that name on the view's GameObject; a trailing
        /// PhotonMessageInfo parameter is optional.</summary>
        public static void RunRpc(PhotonView view, string name, object[] args, PhotonMessageInfo info)
        {
            bool found = false;
            foreach (var mb in view.GetComponents<UnityEngine.MonoBehaviour>())
            {
                if (!_rpcs.TryGetValue((mb.GetType(), name), out var rpcs))
                    _rpcs[(mb.GetType(), name)] = rpcs = Methods(mb.GetType(), name).Where(m => m.IsDefined(typeof(PunRPC), true)).ToArray();
                foreach (var m in rpcs)
                {
                    var ps = m.GetParameters();
                    object[] call = null;
                    if (Fits(ps, args)) call = args;
                    else if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
                    {
                        var withInfo = args.Concat(new object[] { info }).ToArray();
                        if (Fits(ps, withInfo)) call = withInfo;
                    }
                    if (call == null) continue;
                    found = true;
                    Run(mb, m, call);
                    break;
                }
            }
            if (!found)
                Debug.LogError(string.Format("PhotonView with ID {0} has no method \"{1}\" marked with the [PunRPC] property that takes ({2})!",
                    view.viewID, name, string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name))));
        }
    }

    #endregion
}
