// Stand-in for the maker's Node chat client (socket.io chat transport): a client of the in-process chat server (Node.Headless.ChatServer).
using System;
using System.Collections.Generic;
using System.Linq;
using Node.Headless;

namespace Node
{
    /// <summary>
    /// Talks to the chat server at ServerAddress. Requests go out at once; the server's answers arrive on the
    /// next frame, and the client's own view (login, channels, members) changes only when they do.
    /// </summary>
    public class ChatClient<TMessage> : IChatClient<TMessage>, ChatServer.IPeer where TMessage : class
    {
        private readonly Dictionary<string, List<string>> _members = new Dictionary<string, List<string>>();
        internal ChatServer.Connection _connection;

        public ChatClient(string serverAddress)
        {
            ServerAddress = serverAddress;
        }

        public string ServerAddress { get; }

        /// <summary>The name the server knows this client by (null until logged in).</summary>
        public string Name { get; private set; }

        public bool LoggedIn { get; private set; }

        public IEnumerable<string> SubscribedChannels => _members.Keys.ToList();

        public event Action Connected;
        public event Action Disconnected;
        public event Action<TMessage[]> ReceivedPublicMessages;
        public event Action<TMessage> ReceivedPrivateMessage;
        public event Action<string, bool> SubscribedToChannel;
        public event Action<string, string> PlayerJoinedChannel;
        public event Action<string, string> PlayerLeftChannel;

        #region Requests
        public void Authenticate(string sessionTicket)
        {
            Disconnect();
            _connection = ChatServer.Open(this, ServerAddress, sessionTicket);
        }

        public void Disconnect()
        {
            if (_connection == null) return;
            ChatServer.Drop(_connection);
            _connection = null;
        }

        public void Subscribe(string[] channels, int messagesToRetrieve)
        {
            foreach (var channel in channels)
            {
                if (_connection != null) ChatServer.Join(_connection, channel, messagesToRetrieve);
                else ChatServer.Later(() => OnSubscribed(channel, false, null, null));
            }
        }

        public void Unsubscribe(string[] channels)
        {
            if (_connection == null) return;
            foreach (var channel in channels) ChatServer.Leave(_connection, channel);
        }

        public void PublishMessage(string channel, TMessage message)
        {
            if (_connection != null) ChatServer.Publish(_connection, channel, message);
        }

        public void SendPrivateMessage(string target, TMessage message)
        {
            if (_connection != null) ChatServer.Whisper(_connection, target, message);
        }

        public IList<string> PlayersInChannel(string channel)
        {
            if (string.IsNullOrEmpty(channel)) return _members.Values.SelectMany(m => m).Distinct().ToList();
            return _members.TryGetValue(channel, out var members) ? members.ToList() : new List<string>();
        }
        #endregion

        #region Server answers (run on a later frame)
        void ChatServer.IPeer.OnConnected(string name)
        {
            Name = name;
            LoggedIn = true;
            Connected?.Invoke();
        }

        void ChatServer.IPeer.OnDisconnected(ChatServer.Connection connection)
        {
            if (_connection == connection) _connection = null;
            LoggedIn = false;
            _members.Clear();
            Disconnected?.Invoke();
        }

        void ChatServer.IPeer.OnSubscribed(string channel, bool result, List<string> members, List<object> history) => OnSubscribed(channel, result, members, history);

        private void OnSubscribed(string channel, bool result, List<string> members, List<object> history)
        {
            if (result) _members[channel] = new List<string>();
            SubscribedToChannel?.Invoke(channel, result);
            if (!result) return;
            foreach (var member in members) OnJoined(channel, member);
            if (history.Count > 0) ReceivedPublicMessages?.Invoke(history.Cast<TMessage>().ToArray());
        }

        void ChatServer.IPeer.OnUnsubscribed(string channel) => _members.Remove(channel);

        void ChatServer.IPeer.OnJoined(string channel, string name) => OnJoined(channel, name);

        private void OnJoined(string channel, string name)
        {
            if (!_members.TryGetValue(channel, out var members) || members.Contains(name)) return;
            members.Add(name);
            PlayerJoinedChannel?.Invoke(channel, name);
        }

        void ChatServer.IPeer.OnLeft(string channel, string name)
        {
            if (_members.TryGetValue(channel, out var members) && members.Remove(name)) PlayerLeftChannel?.Invoke(channel, name);
        }

        void ChatServer.IPeer.OnPublic(object message) => ReceivedPublicMessages?.Invoke(new[] { (TMessage)message });

        void ChatServer.IPeer.OnPrivate(object message) => ReceivedPrivateMessage?.Invoke((TMessage)message);
        #endregion
    }
}
