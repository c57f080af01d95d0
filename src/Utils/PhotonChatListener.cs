/*
 * Adapts Photon Chat's client callbacks into C# events. The chat client calls the
 * IChatClientListener methods, and each relevant one raises its matching event only when it has
 * subscribers, since an event with none is null; public messages are recast to ChatMessage first.
 * Debug output goes to Unity's console by level, and subscribe and unsubscribe results are also
 * logged per channel.
 */
namespace Utils
{
    using System;
    using ExitGames.Client.Photon;
    using ExitGames.Client.Photon.Chat;

    public class PhotonChatListener: IChatClientListener
    {
        /// <summary>
        /// Each event pairs a private backing event with explicit add and remove accessors, so
        /// outside code can subscribe and unsubscribe but only this class can raise it.
        /// </summary>
        private event Action<ChatMessage[]> _receivedPublicMessages;
        public event Action<ChatMessage[]> ReceivedPublicMessages
        {
            add
            {
                this._receivedPublicMessages += value;
            }

            remove
            {
                this._receivedPublicMessages -= value;
            }
        }

        private event Action<ChatMessage> _receivedPrivateMessage;
        public event Action<ChatMessage> ReceivedPrivateMessage
        {
            add
            {
                this._receivedPrivateMessage += value;
            }

            remove
            {
                this._receivedPrivateMessage -= value;
            }
        }

        private event Action _connectedToPhotonChat;
        public event Action ConnectedToPhotonChat
        {
            add
            {
                this._connectedToPhotonChat += value;
            }

            remove
            {
                this._connectedToPhotonChat -= value;
            }
        }

        private event Action _disconnectedFromPhotonChat;
        public event Action DisconnectedFromPhotonChat
        {
            add
            {
                this._disconnectedFromPhotonChat += value;
            }

            remove
            {
                this._disconnectedFromPhotonChat -= value;
            }
        }

        private event Action<ChatState> _chatStateUpdated;
        public event Action<ChatState> ChatStateUpdated
        {
            add
            {
                this._chatStateUpdated += value;
            }

            remove
            {
                this._chatStateUpdated -= value;
            }
        }

        private event Action<string[], bool[]> _subscribedToChannels;
        public event Action<string[], bool[]> SubscribedToChannels
        {
            add
            {
                this._subscribedToChannels += value;
            }

            remove
            {
                this._subscribedToChannels -= value;
            }
        }

        public void DebugReturn(DebugLevel level, string message)
        {
            // Photon calls this with its own diagnostic text, and the switch maps each level to
            // the matching Unity log call.
            switch (level)
            {
            // INFO and ALL share the plain log; any level not listed here logs nothing.
            case DebugLevel.INFO:
            case DebugLevel.ALL:
                UnityEngine.Debug.Log(message);
                break;
            case DebugLevel.WARNING:
                UnityEngine.Debug.LogWarning(message);
                break;
            case DebugLevel.ERROR:
                UnityEngine.Debug.LogError(message);
                break;
            }
        }

        public void OnDisconnected()
        {
            if(_disconnectedFromPhotonChat != null)
            {
                _disconnectedFromPhotonChat();
            }
        }

        public void OnConnected()
        {
            if(_connectedToPhotonChat != null)
            {
                _connectedToPhotonChat();
            }
        }

        public void OnChatStateChange(ChatState state)
        {
            if(_chatStateUpdated != null)
            {
                _chatStateUpdated(state);
            }
        }

        public void OnGetMessages(string channelName, string[] senders, object[] messages)
        {
            if(_receivedPublicMessages != null)
            {
                // Each element is cast with as, so a message that isn't a ChatMessage becomes null
                // in place and the array keeps its length; channelName and senders aren't passed
                // on.
                _receivedPublicMessages(Array.ConvertAll(messages, (obj) => obj as ChatMessage));
            }
        }

        public void OnPrivateMessage(string sender, object message, string channelName)
        {
            if(_receivedPrivateMessage != null)
            {
                // The sender and channel are dropped, and a payload that isn't a ChatMessage
                // arrives as null.
                _receivedPrivateMessage(message as ChatMessage);
            }
        }

        public void OnSubscribed(string[] channels, bool[] results)
        {
            if(_subscribedToChannels != null)
            {
                // channels and results are parallel arrays, so results[i] tells whether
                // channels[i] succeeded; subscribers get them before the log lines below.
                _subscribedToChannels(channels, results);
            }

            // The logging runs even when there are no subscribers.
            for (int i = 0; i < channels.Length; ++i)
            {
                UnityEngine.Debug.Log("Subscribed to " + channels[i]);
            }
        }

        public void OnUnsubscribed(string[] channels)
        {
            // Unsubscribing only logs; no event reports it.
            for (int i = 0; i < channels.Length; ++i)
            {
                UnityEngine.Debug.Log("Unsubscribed to " + channels[i]);
            }
        }

        public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
        {

        }
    }
}
