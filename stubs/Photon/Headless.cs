// Stand-in for Photon PUN classic, host/test side: simulated remote players in the in-process server.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Photon.Headless
{
    /// <summary>The in-process Photon server, seen from a test or the host.</summary>
    public static class PhotonServer
    {
        /// <summary>Server time in seconds (PhotonNetwork.time).</summary>
        public static double Time => Server.Time;

        public static IReadOnlyList<RemoteClient> Clients => Server.Peers.Where(p => !p.IsGame).Select(p => p.Remote).ToList();

        /// <summary>Names of the rooms that exist on the server.</summary>
        public static IReadOnlyList<string> RoomNames => Server.Rooms.Keys.ToList();

        /// <summary>
        /// Connects a simulated player and puts it in a room: the local player's current room when
        /// roomName is null, else the named room (created with the options, or open/visible/unlimited,
        /// if it does not exist). Throws if the room can't be joined. The local client hears of it
        /// (OnPhotonPlayerConnected) on the next frame. userId is the id its authentication gave it
        /// (its PlayFab id; null: a new random one).
        /// </summary>
        public static RemoteClient Join(string nickName, string roomName = null, RoomOptions options = null, string userId = null)
        {
            if (roomName == null)
            {
                roomName = Server.Game.SrvRoom?.Name;
                if (roomName == null) throw new InvalidOperationException("The local client is in no room; name the room to join.");
            }
            var peer = new Peer(false, nickName);
            var client = new RemoteClient(peer);
            Server.Connect(peer, null);
            if (userId != null) peer.SrvUserId = peer.LocalPlayer.UserId = userId;
            Server.JoinOrCreateRoom(peer, roomName, options);
            if (peer.Room == null)
            {
                Server.Disconnect(peer, null);
                throw new InvalidOperationException("Remote client '" + nickName + "' could not join room '" + roomName + "': " + client.Failure);
            }
            return client;
        }

        /// <summary>The local client loses its connection: on the next frame it gets OnConnectionFail
        /// (DisconnectByClientTimeout) and OnDisconnectedFromPhoton; the others see it leave at once.</summary>
        public static void DropConnection()
        {
            if (!Server.Game.SrvConnected) return;
            Server.Disconnect(Server.Game, DisconnectCause.DisconnectByClientTimeout);
        }

        /// <summary>Forgets every room and client, and makes a new, unconnected local client.</summary>
        public static void Reset() => Server.Reset();
    }

    /// <summary>An RPC that arrived at a remote client.</summary>
    public sealed class ReceivedRpc
    {
        public int ViewId { get; internal set; }
        public string Method { get; internal set; }
        public object[] Args { get; internal set; }
        public PhotonPlayer Sender { get; internal set; }
        public override string ToString() => Method + "(" + string.Join(", ", Args) + ") on view " + ViewId + " from " + Sender;
    }

    /// <summary>A network instantiation that a remote client knows of (it has no objects of its own).</summary>
    public sealed class NetworkObject
    {
        public string Prefab { get; internal set; }
        public int[] ViewIds { get; internal set; }
        public int OwnerId { get; internal set; }
        public object[] Data { get; internal set; }
        public Vector3 Position { get; internal set; }
    }

    /// <summary>A simulated player: a client of the same server with no game objects, driven by a test or the host.</summary>
    public sealed class RemoteClient
    {
        internal readonly Peer _peer;
        readonly List<ReceivedRpc> _rpcs = new List<ReceivedRpc>();
        readonly List<NetworkObject> _objects = new List<NetworkObject>();
        internal readonly Dictionary<int, object[]> Serialized = new Dictionary<int, object[]>();
        internal string Failure;

        internal RemoteClient(Peer peer)
        {
            _peer = peer;
            peer.Remote = this;
        }

        public string NickName => _peer.LocalPlayer.NickName;
        /// <summary>This client's own player (its ID is its actor number in the room).</summary>
        public PhotonPlayer Player => _peer.LocalPlayer;
        public int ID => _peer.LocalPlayer.ID;
        public Room Room => _peer.Room;
        public bool InRoom => _peer.Room != null;
        public bool IsMasterClient => InRoom && _peer.MasterId == ID;
        public PhotonPlayer[] PlayerList => _peer.Players.Values.OrderBy(p => p.ID).ToArray();
        public IReadOnlyList<ReceivedRpc> ReceivedRpcs => _rpcs;
        /// <summary>The networked objects in the room as this client knows them.</summary>
        public IReadOnlyList<NetworkObject> Objects => _objects;

        /// <summary>The values the view's owner last sent in OnPhotonSerializeView, or null.</summary>
        public object[] LastSerialized(int viewId) => Serialized.TryGetValue(viewId, out var data) ? data : null;

        public void SetCustomProperties(Hashtable properties) => Player.SetCustomProperties(properties);

        public void SetRoomProperties(Hashtable properties) => Room?.SetCustomProperties(properties);

        /// <summary>Sends an RPC on a view (by its viewID) as this player.</summary>
        public void Rpc(int viewId, string method, PhotonTargets targets, params object[] args) =>
            _peer.SendRpc(null, viewId, method, targets, null, args);

        public void Rpc(int viewId, string method, PhotonPlayer target, params object[] args) =>
            _peer.SendRpc(null, viewId, method, null, target, args);

        /// <summary>Network-instantiates a Resources prefab as this player; the local client makes its
        /// copy on the next frame. Returns the root view id.</summary>
        public int Instantiate(string prefabName, Vector3 position, Quaternion rotation, params object[] data)
        {
            if (!InRoom) throw new InvalidOperationException("Remote client '" + NickName + "' is in no room.");
            var id = _peer.NetworkInstantiate(prefabName, position, rotation, 0, data, false);
            if (id == null) throw new InvalidOperationException("Prefab '" + prefabName + "' could not be instantiated.");
            return (int)id;
        }

        /// <summary>Sends the values of a view this player owns, as its OnPhotonSerializeView would write them.</summary>
        public void Serialize(int viewId, params object[] values) =>
            Server.Serialize(_peer, viewId, (object[])Wire.Out(values));

        public void Leave()
        {
            Server.LeaveRoom(_peer);
            Server.Disconnect(_peer, null);
        }

        internal void Record(RpcEvent ev, object[] args, PhotonPlayer sender) =>
            _rpcs.Add(new ReceivedRpc { ViewId = ev.ViewId, Method = ev.Method, Args = args, Sender = sender });

        internal void Record(InstantiateEvent ev, Peer peer) =>
            _objects.Add(new NetworkObject
            {
                Prefab = ev.Prefab, ViewIds = ev.ViewIds, OwnerId = ev.OwnerId, Position = ev.Position,
                Data = (object[])Wire.In(ev.Data, peer)
            });

        internal void PlayerLeft(int actorId) => _objects.RemoveAll(o => o.OwnerId == actorId);

        internal void Destroyed(int[] viewIds) => _objects.RemoveAll(o => o.ViewIds.Intersect(viewIds).Any());

        public override string ToString() => "RemoteClient " + Player;
    }
}
