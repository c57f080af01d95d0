/*
 * Wraps a chat client in static state and static events, so the rest of the game uses chat without
 * holding a reference to it. Start calls Init, which builds the client, wires its events to the
 * Raise and Handle methods, and then authenticates at once or after user data is filled. On
 * connection it subscribes to the general channel before telling listeners. A static list of
 * read-only channels blocks outgoing messages to those channels. Private messages that carry an
 * action run as commands instead of reaching listeners.
 */
using System.Collections.Generic;
using System;
using Node;
using ExitGames.Client.Photon.Chat;
using UnityEngine;

public class ChatManager : MonoBehaviour
{
    #region Fields
    private static IChatClient _chatClient;

    private string _serverAddress = "https://chat-server.example/socket.io/";
    /// <summary>
    /// Channels subscribed as read-only; PublishMessage and SendPrivateMessage drop any message
    /// aimed at one of them. An entry is removed on Unsubscribe or on a failed subscribe.
    /// </summary>
    private static List<string> _subscribedReadOnlyChannels = new List<string>();
    #endregion

    #region Properties

    private static bool _loggedIn
    {
        get
        {
            return _chatClient != null && _chatClient.LoggedIn;
        }
    }

    /// <summary>
    /// The user counts as banned while the stored expiration timestamp is at or after the current
    /// time. A missing or empty value means not banned.
    /// </summary>
    public static bool UserIsBanned
    {
        get
        {
            string banExpirationString = UserManager.CustomDataValue(Enums.PlayerDataKeys.chatBanExpiration);
            if (!string.IsNullOrEmpty(banExpirationString))
            {
                return Snails.StringUtils.ParseTimeStamp(banExpirationString).CompareTo(TimeManager.Instance.CurrentTime()) >= 0;
            }
            return false;
        }
    }

    /// <summary>
    /// Reads straight from the client, so Init must have run first.
    /// </summary>
    public static IEnumerable<string> SubscribedChannels
    {
        get
        {
            return _chatClient.SubscribedChannels;
        }
    }

    public static bool IsConnected
    {
        get
        {
            return _chatClient != null && _loggedIn;
        }
    }
    #endregion

    #region Events

    private static event Action _connectedToChat;
    /// <summary>
    /// Outside code can only add or remove handlers; only this class can raise the private event
    /// behind it. The events below follow the same pattern.
    /// </summary>
    public static event Action ConnectedToChat
    {
        add
        {
            _connectedToChat += value;
        }
        remove
        {
            _connectedToChat -= value;
        }
    }

    private static event Action _disconnectedFromChat;
    public static event Action DisconnectedFromChat
    {
        add
        {
            _disconnectedFromChat += value;
        }
        remove
        {
            _disconnectedFromChat -= value;
        }
    }

    private static event Action<ChatMessage[]> _receivedPublicMessages;
    public static event Action<ChatMessage[]> ReceivedPublicMessages
    {
        add
        {
            _receivedPublicMessages += value;
        }
        remove
        {
            _receivedPublicMessages -= value;
        }
    }

    private static event Action<ChatMessage> _receivedPrivateMessage;
    public static event Action<ChatMessage> ReceivedPrivateMessage
    {
        add
        {
            _receivedPrivateMessage += value;
        }
        remove
        {
            _receivedPrivateMessage -= value;
        }
    }

    private static event Action<string> _subscribedToChannel;
    public static event Action<string> SubscribedToChannel
    {
        add
        {
            _subscribedToChannel += value;
        }
        remove
        {
            _subscribedToChannel -= value;
        }
    }

    private static event Action<string, string> _playerJoinedChannel;
    public static event Action<string, string> PlayerJoinedChannel
    {
        add
        {
            _playerJoinedChannel += value;
        }
        remove
        {
            _playerJoinedChannel -= value;
        }
    }
    static void RaisePlayerJoinedChannel(string channel, string nickName)
    {
        if (_playerJoinedChannel != null)
        {
            _playerJoinedChannel(channel, nickName);
        }
    }

    private static event Action<string, string> _playerLeftChannel;
    public static event Action<string, string> PlayerLeftChannel
    {
        add
        {
            _playerLeftChannel += value;
        }
        remove
        {
            _playerLeftChannel -= value;
        }
    }
    static void RaisePlayerLeftChannel(string channel, string nickName)
    {
        if (_playerLeftChannel != null)
        {
            _playerLeftChannel(channel, nickName);
        }
    }
    #endregion

    #region Init
    /// <summary>
    /// Replaces any previous client and wires its events again for the new one.
    /// </summary>
    public static void Init(string serverAddress)
    {
        _chatClient = new ChatClient(serverAddress);
        SubscribeToChatEvents();

        // If we already have a user's data, connect right away
        if (UserManager.CurrentUser.GamerTag != string.Empty)
        {
            Connect();
        }
        // Otherwise wait for the user's info to be fetched
        else
        {
            // Removing before adding keeps Connect registered only once, even when Init runs
            // again.
            UserManager.UserPropertiesFilled -= Connect;
            UserManager.UserPropertiesFilled += Connect;
        }
    }

    /// <summary>
    /// Each handler is removed before it is added, so repeated calls leave one registration per
    /// event on the current client.
    /// </summary>
    static void SubscribeToChatEvents()
    {
        _chatClient.Connected -= RaiseConnectedToChat;
        _chatClient.Disconnected -= RaiseDisconnectedFromChat;
        _chatClient.ReceivedPublicMessages -= RaiseReceivedPublicMessages;
        _chatClient.SubscribedToChannel -= RaiseChannelsSubscribed;
        _chatClient.PlayerJoinedChannel -= RaisePlayerJoinedChannel;
        _chatClient.PlayerLeftChannel -= RaisePlayerLeftChannel;
        _chatClient.ReceivedPrivateMessage -= HandleReceivedPrivateMessage;

        _chatClient.Connected += RaiseConnectedToChat;
        _chatClient.Disconnected += RaiseDisconnectedFromChat;
        _chatClient.ReceivedPublicMessages += RaiseReceivedPublicMessages;
        _chatClient.SubscribedToChannel += RaiseChannelsSubscribed;
        _chatClient.PlayerJoinedChannel += RaisePlayerJoinedChannel;
        _chatClient.PlayerLeftChannel += RaisePlayerLeftChannel;
        _chatClient.ReceivedPrivateMessage += HandleReceivedPrivateMessage;
    }

    /// <summary>
    /// A failed subscribe drops the channel from the read-only list and logs an error.
    /// </summary>
    static void RaiseChannelsSubscribed(string channel, bool result)
    {
        List<string> newChannels = new List<string>();
        if (result)
        {
            newChannels.Add(channel);
        }
        else if (!result)
        {
            _subscribedReadOnlyChannels.Remove(channel);
            Debug.LogError("Failed to subscribe to " + channel);
        }

        // Listeners are told about the channel only when the subscribe succeeded.
        if (result && _subscribedToChannel != null)
        {
            _subscribedToChannel(channel);
        }
    }

    static void CacheChatState(ChatState updatedState)
    {
    }
    #endregion Init

    #region Connect/Disconnect
    /// <summary>
    /// Unhooks itself from both triggers, so a pending registration fires only once, then
    /// authenticates with the login session ticket.
    /// </summary>
    public static void Connect()
    {
        UserManager.UserPropertiesFilled -= Connect;
        _disconnectedFromChat -= Connect;
        _chatClient.Authenticate(LoginManager.SessionTicket);
    }

    public static void Disconnect()
    {
        if (_chatClient != null)
        {
            _chatClient.Disconnect();
        }
    }
    #endregion Connect/Disconnect

    #region Subscribe Channel

    /// <summary>
    /// Requests no past messages from the channels.
    /// </summary>
    public static void Subscribe(string[] channels, bool readOnly = false)
    {
        Subscribe(channels, 0, readOnly);
    }

    public static void Subscribe(string[] channels, int messagesToRetrieve, bool readOnly = false)
    {
        // Read-only channels are recorded before the request, so outgoing messages are blocked
        // from the start. A failed subscribe removes them again.
        if (readOnly)
        {
            foreach (string channel in channels)
            {
                if (!_subscribedReadOnlyChannels.Contains(channel))
                {
                    _subscribedReadOnlyChannels.Add(channel);
                }
            }
        }
        _chatClient.Subscribe(channels, messagesToRetrieve);
    }

    public static void Unsubscribe(string[] channels)
    {
        // When not connected, nothing changes, and read-only entries stay recorded.
        if (!IsConnected)
        {
            return;
        }
        foreach (string channel in channels)
        {
            _subscribedReadOnlyChannels.Remove(channel);
        }
        _chatClient.Unsubscribe(channels);
    }
    #endregion Subscribe Channel

    #region Publish Message

    /// <summary>
    /// Delivers the message locally to public-message listeners only; nothing is sent through the
    /// client.
    /// </summary>
    public static void PublishSystemMessage(ChatMessage message)
    {
        if (_receivedPublicMessages != null)
        {
            _receivedPublicMessages(new ChatMessage[] { message });
        }
    }

    public static void PublishMessage(ChatMessage message)
    {
        if (_subscribedReadOnlyChannels.Contains(message.Channel))
        {
            return;
        }

        // The sender's world position is attached when a player object exists for the local
        // network player; otherwise the message is sent without it.
        IPlayer player = IdManager.GetPlayer(PhotonNetwork.player);

        if (player != null)
        {
            message.Position = player.transform.position;
        }

        _chatClient.PublishMessage(message.Channel, message);
    }

    public static void SendPrivateMessage(ChatMessage message)
    {
        if (_subscribedReadOnlyChannels.Contains(message.Channel))
        {
            return;
        }
        _chatClient.SendPrivateMessage(message.Channel, message);
    }
    #endregion Publish Message

    #region IRaiseChatTransportEvents
    public static IList<string> PlayersInChannel(string channel)
    {
        return _chatClient.PlayersInChannel(channel);
    }
    #endregion IRaiseChatTransportEvents

    #region IRaiseChatManagerEvents
    /// <summary>
    /// Subscribes to "general" with no past messages before listeners hear of the connection.
    /// </summary>
    static void RaiseConnectedToChat()
    {
        _chatClient.Subscribe(new string[] { "general" }, 0);
        if (_connectedToChat != null)
        {
            _connectedToChat();
        }
    }

    static void RaiseDisconnectedFromChat()
    {
        if (_disconnectedFromChat != null)
        {
            _disconnectedFromChat();
        }
    }

    static void RaiseReceivedPublicMessages(ChatMessage[] messages)
    {
        if (_receivedPublicMessages != null)
        {
            _receivedPublicMessages(messages);
        }
    }

    static void HandleReceivedPrivateMessage(ChatMessage message)
    {
        // A message with an action never reaches private-message listeners. One whose id matches
        // the current user is ignored.
        if (message.Action != Enums.ChatActions.None)
        {
            if (message.PlayfabId == UserManager.CurrentUser.UserId)
            {
                return;
            }

            InvokeChatAction(message);
        }
        else if (_receivedPrivateMessage != null)
        {
            _receivedPrivateMessage(message);
        }
    }

    /// <summary>
    /// Ban and shadowBan store the expiration and reason from the action parameters in user custom
    /// data, and the parameters must hold both keys or the lookup throws. Kick reloads the
    /// bootloader with a reason, and any other action throws.
    /// </summary>
    static void InvokeChatAction(ChatMessage message)
    {
        switch (message.Action)
        {
            case Enums.ChatActions.ban:
            case Enums.ChatActions.shadowBan:
                UserManager.UpdateUserCustomData(new Dictionary<string, string>()
                {
                    { Enums.PlayerDataKeys.chatBanExpiration.ToString(), message.ActionParameters[Enums.PlayerDataKeys.chatBanExpiration.ToString()] },
                    { Enums.PlayerDataKeys.chatBanReason.ToString(), message.ActionParameters[Enums.PlayerDataKeys.chatBanReason.ToString()] }
                }, false, true);
                break;
            case Enums.ChatActions.kick:
                SceneLoader.LoadBootloader("Kicked from chat");
                break;
            default:
                throw new Exception("No case for chat action " + message.Action.ToString());
        }
    }
    #endregion IRaiseChatManagerEvents

    #region MonoBehaviour Callbacks

    void Start()
    {
        Init(_serverAddress);
    }

    /// <summary>
    /// Both destroying this object and quitting disconnect the shared static client.
    /// </summary>
    void OnDestroy()
    {
        Disconnect();
    }

    void OnApplicationQuit()
    {
        Disconnect();
    }
    #endregion MonoBehaviour Callbacks

    #region Blocking
    /// <summary>
    /// A plain substring test against the stored block list text; a missing or empty list blocks no
    /// one.
    /// </summary>
    public static bool PlayerIsBlocked(string playfabId)
    {
        string blockList = UserManager.CustomDataValue(Enums.PlayerDataKeys.chatBlockList, -1);

        return !string.IsNullOrEmpty(blockList) && blockList.Contains(playfabId);
    }
    #endregion Blocking
}
