using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One chat message as it travels through the chat server. Channel is the channel for a public
/// message and the receiving player's name for a private one. A message with no sender is a
/// system message, shown only on this client.
/// </summary>
[Serializable]
public class ChatMessage
{
    #region Properties
    public string Channel { get; set; }

    /// <summary>
    /// The sender's display name, empty for a system message.
    /// </summary>
    public string Sender { get; set; }

    /// <summary>
    /// The sender's PlayFab id, used for blocking and to ignore one's own moderation actions.
    /// </summary>
    public string PlayfabId { get; set; }

    public string Text { get; set; }

    /// <summary>
    /// The sender's world position when sent, stamped by ChatManager.
    /// </summary>
    public Vector3 Position { get; set; }

    public Enums.ChatActions Action { get; set; }

    /// <summary>
    /// Values that go with Action, keyed by the player data key they are stored under (for a ban,
    /// chatBanExpiration and chatBanReason).
    /// </summary>
    public Dictionary<string, string> ActionParameters { get; set; }

    public bool IsSystemMessage
    {
        get { return string.IsNullOrEmpty(Sender); }
    }
    #endregion

    #region Constructors
    public ChatMessage()
    {
        Action = Enums.ChatActions.None;
        ActionParameters = new Dictionary<string, string>();
    }

    /// <summary>
    /// A system message for the channel.
    /// </summary>
    public ChatMessage(string channel, string text) : this(channel, string.Empty, string.Empty, text)
    {
    }

    public ChatMessage(string channel, string sender, string playfabId, string text) : this()
    {
        Channel = channel;
        Sender = sender;
        PlayfabId = playfabId;
        Text = text;
    }
    #endregion
}
