// Stand-in for the maker's Node chat client (socket.io chat transport): the client interface the game's ChatManager talks to.
using System;
using System.Collections.Generic;

namespace Node
{
    /// <summary>
    /// A chat connection. TMessage is the game's message type: it travels whole from sender to receivers.
    /// Every event is raised on a later frame, as a socket's answers are.
    /// </summary>
    public interface IChatClient<TMessage> where TMessage : class
    {
        /// <summary>True once the server has accepted the session ticket, until disconnected.</summary>
        bool LoggedIn { get; }

        /// <summary>Channels the server has confirmed this client in.</summary>
        IEnumerable<string> SubscribedChannels { get; }

        event Action Connected;
        event Action Disconnected;
        event Action<TMessage[]> ReceivedPublicMessages;
        event Action<TMessage> ReceivedPrivateMessage;
        /// <summary>Channel and whether the subscribe succeeded.</summary>
        event Action<string, bool> SubscribedToChannel;
        /// <summary>Channel and the member's name.</summary>
        event Action<string, string> PlayerJoinedChannel;
        event Action<string, string> PlayerLeftChannel;

        void Authenticate(string sessionTicket);
        void Disconnect();
        /// <summary>Joins the channels; the last messagesToRetrieve messages of each are sent along.</summary>
        void Subscribe(string[] channels, int messagesToRetrieve);
        void Unsubscribe(string[] channels);
        void PublishMessage(string channel, TMessage message);
        /// <summary>Sends the message to the one member named target.</summary>
        void SendPrivateMessage(string target, TMessage message);
        /// <summary>Members of the channel; an empty channel name means every channel this client is in.</summary>
        IList<string> PlayersInChannel(string channel);
    }
}
