namespace Enums
{
    /// <summary>
    /// Moderation actions a chat message can carry; the names are the chat server's own action
    /// names. None marks an ordinary message.
    /// </summary>
    public enum ChatActions
    {
        None,
        ban,
        shadowBan,
        kick
    }
}
