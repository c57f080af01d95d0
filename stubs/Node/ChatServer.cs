// Stand-in for the game's socket.io chat server: an in-process server for Node.ChatClient, plus the test and host API (Node.Headless).
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Headless;

namespace Node.Headless
{
    /// <summary>
    /// The chat server every ChatClient in the process talks to, whatever address it was given. A session
    /// ticket names its member through NameFromTicket; channels keep their members and their last messages.
    /// Answers reach the clients at the start of the next frame of the headless engine.
    /// </summary>
    public static class ChatServer
    {
        #region Host and test API
        /// <summary>
        /// Looks up the member name a session ticket was issued for and answers it, on a later frame (null or empty:
        /// refused). By default the PlayFab title names the ticket's account (a ticket starts with the PlayFabId) by
        /// its display name.
        /// </summary>
        public static Action<string, Action<string>> NameFromTicket = (ticket, answer) =>
        {
            int dash = ticket.IndexOf('-');
            if (dash <= 0) { Later(() => answer(null)); return; }
            PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest { PlayFabId = ticket.Substring(0, dash) },
                result => answer(result.AccountInfo.TitleInfo.DisplayName), error => answer(null));
        };

        /// <summary>Messages each channel keeps for members who join later.</summary>
        public static int HistoryLength = 50;

        /// <summary>Addresses that clients connected to (nothing leaves the process).</summary>
        public static IReadOnlyList<string> Addresses => _addresses;

        /// <summary>Names of the members logged in now.</summary>
        public static IList<string> Online => _connections.Select(c => c.Name).ToList();

        public static IList<string> Members(string channel) =>
            _channels.TryGetValue(channel, out var members) ? members.Select(c => c.Name).ToList() : new List<string>();

        /// <summary>A client logged in as name, as another player would be (e.g. for a test to drive).</summary>
        public static ChatClient<TMessage> Connect<TMessage>(string name, string address = "in-process") where TMessage : class
        {
            var client = new ChatClient<TMessage>(address);
            client._connection = Accept(new Connection { Peer = client }, address, name);
            return client;
        }

        /// <summary>Posts a message to a channel from the server itself (announcements, read-only channels).</summary>
        public static void Broadcast(string channel, object message)
        {
            Remember(channel, message);
            foreach (var member in MembersOf(channel)) Later(() => member.Peer.OnPublic(message));
        }

        /// <summary>Sends a message to one member from the server itself (moderation actions). False if no such member.</summary>
        public static bool Tell(string name, object message)
        {
            var target = _connections.FirstOrDefault(c => c.Name == name);
            if (target == null) return false;
            Later(() => target.Peer.OnPrivate(message));
            return true;
        }

        /// <summary>Closes a member's connection, as a server kick does.</summary>
        public static void Kick(string name)
        {
            foreach (var connection in _connections.Where(c => c.Name == name).ToList()) Drop(connection);
        }

        /// <summary>Drops every connection, channel and pending answer.</summary>
        public static void Reset()
        {
            _connections.Clear();
            _channels.Clear();
            _history.Clear();
            _addresses.Clear();
            _pending.Clear();
        }
        #endregion

        #region Server
        internal interface IPeer
        {
            void OnConnected(string name);
            void OnDisconnected(Connection connection);
            void OnSubscribed(string channel, bool result, List<string> members, List<object> history);
            void OnUnsubscribed(string channel);
            void OnJoined(string channel, string name);
            void OnLeft(string channel, string name);
            void OnPublic(object message);
            void OnPrivate(object message);
        }

        internal sealed class Connection
        {
            public IPeer Peer;
            public string Name;
            public bool Open = true;
        }

        static readonly List<Connection> _connections = new List<Connection>();
        static readonly Dictionary<string, List<Connection>> _channels = new Dictionary<string, List<Connection>>();
        static readonly Dictionary<string, List<object>> _history = new Dictionary<string, List<object>>();
        static readonly List<string> _addresses = new List<string>();
        static readonly List<Action> _pending = new List<Action>();

        static ChatServer()
        {
            Engine.FrameUpdate += Deliver;
        }

        internal static void Later(Action answer) => _pending.Add(answer);

        static void Deliver()
        {
            var due = _pending.ToArray();
            _pending.Clear();
            foreach (var answer in due)
            {
                try { answer(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// <summary>A client's connect and authenticate: a refused ticket is answered by a disconnect.</summary>
        internal static Connection Open(IPeer peer, string address, string sessionTicket)
        {
            var connection = new Connection { Peer = peer };
            if (string.IsNullOrEmpty(sessionTicket))
            {
                Drop(connection);
                return connection;
            }
            NameFromTicket(sessionTicket, name =>
            {
                if (!connection.Open) return;
                if (string.IsNullOrEmpty(name)) Drop(connection);
                else Accept(connection, address, name);
            });
            return connection;
        }

        static Connection Accept(Connection connection, string address, string name)
        {
            if (!_addresses.Contains(address)) _addresses.Add(address);
            // One session per member: a new login replaces the older one.
            Kick(name);
            connection.Name = name;
            _connections.Add(connection);
            Later(() => connection.Peer.OnConnected(name));
            return connection;
        }

        internal static void Drop(Connection connection)
        {
            if (!connection.Open) return;
            foreach (var channel in _channels.Keys.ToList()) Remove(connection, channel);
            connection.Open = false;
            _connections.Remove(connection);
            Later(() => connection.Peer.OnDisconnected(connection));
        }

        internal static void Join(Connection connection, string channel, int messagesToRetrieve)
        {
            if (!connection.Open || string.IsNullOrEmpty(channel))
            {
                Later(() => connection.Peer.OnSubscribed(channel, false, null, null));
                return;
            }
            if (!_channels.TryGetValue(channel, out var members)) _channels[channel] = members = new List<Connection>();
            if (!members.Contains(connection))
            {
                foreach (var other in members) Later(() => other.Peer.OnJoined(channel, connection.Name));
                members.Add(connection);
            }
            var names = members.Select(c => c.Name).Distinct().ToList();
            var kept = _history.TryGetValue(channel, out var h) ? h : new List<object>();
            var history = kept.Skip(Math.Max(0, kept.Count - Math.Max(0, messagesToRetrieve))).ToList();
            Later(() => connection.Peer.OnSubscribed(channel, true, names, history));
        }

        internal static void Leave(Connection connection, string channel)
        {
            if (Remove(connection, channel)) Later(() => connection.Peer.OnUnsubscribed(channel));
        }

        static bool Remove(Connection connection, string channel)
        {
            if (!_channels.TryGetValue(channel, out var members) || !members.Remove(connection)) return false;
            foreach (var other in members) Later(() => other.Peer.OnLeft(channel, connection.Name));
            return true;
        }

        /// <summary>Reaches every member of the channel, the sender too; only members may publish.</summary>
        internal static void Publish(Connection connection, string channel, object message)
        {
            if (!connection.Open || !MembersOf(channel).Contains(connection)) return;
            Broadcast(channel, message);
        }

        /// <summary>Reaches only the member named target; unknown names are dropped.</summary>
        internal static void Whisper(Connection connection, string target, object message)
        {
            if (connection.Open) Tell(target, message);
        }

        static List<Connection> MembersOf(string channel) =>
            channel != null && _channels.TryGetValue(channel, out var members) ? members.ToList() : new List<Connection>();

        static void Remember(string channel, object message)
        {
            if (!_history.TryGetValue(channel, out var kept)) _history[channel] = kept = new List<object>();
            kept.Add(message);
            if (kept.Count > HistoryLength) kept.RemoveAt(0);
        }
        #endregion
    }
}
