using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The chat window: shows the messages that arrive from chat and sends what the player types to
/// the channel the game joins. While the player types in its input (from the input's focus to the
/// end of the edit), ChatOpened is set, so keys typed into chat do not toggle panels or the cursor lock.
/// </summary>
public class UIChatController : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// "/w name text" sends text privately to the player named name.
    /// </summary>
    private const string WHISPER_COMMAND = "/w ";

    [SerializeField]
    private TMP_InputField _inputField = null;

    [SerializeField]
    private TextMeshProUGUI _messagesText = null;

    /// <summary>
    /// Public messages go here; ChatManager joins "general" on every connect.
    /// </summary>
    [SerializeField]
    private string _channel = "general";

    /// <summary>
    /// Older lines are dropped once this many are shown.
    /// </summary>
    [SerializeField]
    private int _maxShownMessages = 50;

    private readonly List<string> _shownMessages = new List<string>();
    private ToggledUI _toggledUI;
    #endregion

    #region Properties
    /// <summary>
    /// True while the player types in the chat input. It is the same flag as UIManager.ChatOpened,
    /// which the input handlers read.
    /// </summary>
    public bool ChatOpened
    {
        get { return UIManager.ChatOpened; }
        set { UIManager.ChatOpened = value; }
    }
    #endregion

    #region MonoBehaviour Callbacks
    private void Awake()
    {
        ChatManager.ReceivedPublicMessages += OnReceivedPublicMessages;
        ChatManager.ReceivedPrivateMessage += OnReceivedPrivateMessage;
        _inputField.onSubmit.AddListener(OnInputSubmitted);
        _inputField.onSelect.AddListener(text => ChatOpened = true);
        _inputField.onEndEdit.AddListener(text => ChatOpened = false);

        _toggledUI = GetComponent<ToggledUI>();
        if (_toggledUI != null)
        {
            _toggledUI.Shown += OnShown;
            _toggledUI.Hidden += OnHidden;
        }
    }

    private void OnDestroy()
    {
        ChatManager.ReceivedPublicMessages -= OnReceivedPublicMessages;
        ChatManager.ReceivedPrivateMessage -= OnReceivedPrivateMessage;
        _inputField.onSubmit.RemoveListener(OnInputSubmitted);

        if (_toggledUI != null)
        {
            _toggledUI.Shown -= OnShown;
            _toggledUI.Hidden -= OnHidden;
        }

        // A window that goes away with its scene leaves no chat open behind it.
        ChatOpened = false;
    }
    #endregion

    #region Sending
    /// <summary>
    /// Sends the text as a public message, or privately when it starts with "/w name". Nothing is
    /// sent for empty text, while not connected, or while the player is banned from chat; the
    /// last two are explained by a system message. Returns whether the message went out.
    /// </summary>
    public bool TrySendMessage(string text)
    {
        if (text == null || text.Trim().Length == 0)
        {
            return false;
        }
        text = text.Trim();

        if (!ChatManager.IsConnected)
        {
            ShowSystemMessage("Not connected to chat.");
            return false;
        }

        if (ChatManager.UserIsBanned)
        {
            ShowSystemMessage(BanMessage());
            return false;
        }

        if (text.StartsWith(WHISPER_COMMAND))
        {
            return TrySendPrivateMessage(text.Substring(WHISPER_COMMAND.Length).Trim());
        }

        ChatManager.PublishMessage(NewMessage(_channel, text));
        return true;
    }

    /// <summary>
    /// The command is "name text": the name runs to the first space.
    /// </summary>
    private bool TrySendPrivateMessage(string command)
    {
        int nameEnd = command.IndexOf(' ');
        if (nameEnd <= 0)
        {
            ShowSystemMessage("To whisper, type " + WHISPER_COMMAND + "name message");
            return false;
        }

        string target = command.Substring(0, nameEnd);
        string text = command.Substring(nameEnd + 1).Trim();

        // A private message reaches only its player, so the sender's copy is shown here.
        ChatManager.SendPrivateMessage(NewMessage(target, text));
        ShowLine(string.Format("To {0}: {1}", target, text));
        return true;
    }

    private static ChatMessage NewMessage(string channel, string text)
    {
        return new ChatMessage(channel, UserManager.CurrentUser.GamerTag, UserManager.CurrentUser.UserId, text);
    }

    private static string BanMessage()
    {
        System.DateTime expiration = Snails.StringUtils.ParseTimeStamp(UserManager.CustomDataValue(Enums.PlayerDataKeys.chatBanExpiration));
        string reason = UserManager.CustomDataValue(Enums.PlayerDataKeys.chatBanReason);

        string message = string.Format("You are banned from chat until {0:g} UTC.", expiration);
        return string.IsNullOrEmpty(reason) ? message : message + " Reason: " + reason;
    }

    /// <summary>
    /// A submitted line is cleared once it is sent, and the field stays ready for the next one.
    /// </summary>
    private void OnInputSubmitted(string text)
    {
        if (TrySendMessage(text))
        {
            _inputField.text = string.Empty;
        }
        _inputField.ActivateInputField();
    }
    #endregion

    #region Receiving
    private void OnReceivedPublicMessages(ChatMessage[] messages)
    {
        foreach (ChatMessage message in messages)
        {
            if (message == null || IsFromBlockedPlayer(message))
            {
                continue;
            }

            string line = message.IsSystemMessage ? message.Text : string.Format("{0}: {1}", message.Sender, message.Text);

            // Lines from any other channel (such as a read-only announcement channel) name it.
            if (!string.IsNullOrEmpty(message.Channel) && message.Channel != _channel)
            {
                line = string.Format("[{0}] {1}", message.Channel, line);
            }
            ShowLine(line);
        }
    }

    private void OnReceivedPrivateMessage(ChatMessage message)
    {
        if (message == null || IsFromBlockedPlayer(message))
        {
            return;
        }
        ShowLine(string.Format("From {0}: {1}", message.Sender, message.Text));
    }

    /// <summary>
    /// System messages carry no id and are never blocked.
    /// </summary>
    private static bool IsFromBlockedPlayer(ChatMessage message)
    {
        return !string.IsNullOrEmpty(message.PlayfabId) && ChatManager.PlayerIsBlocked(message.PlayfabId);
    }

    private void ShowSystemMessage(string text)
    {
        ChatManager.PublishSystemMessage(new ChatMessage(_channel, text));
    }

    private void ShowLine(string line)
    {
        _shownMessages.Add(line);
        while (_shownMessages.Count > _maxShownMessages)
        {
            _shownMessages.RemoveAt(0);
        }
        _messagesText.text = string.Join("\n", _shownMessages.ToArray());
    }
    #endregion

    #region Window
    private void OnShown(ToggledUI ui)
    {
        _inputField.ActivateInputField();
    }

    private void OnHidden(ToggledUI ui)
    {
        _inputField.DeactivateInputField();
    }
    #endregion
}
