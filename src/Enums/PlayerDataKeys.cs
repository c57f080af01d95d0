namespace Enums
{
    /// <summary>
    /// Keys of the player's custom and read-only data; each name is the stored key, optionally
    /// followed by an index.
    /// </summary>
    public enum PlayerDataKeys
    {
        isAdmin,
        chatBanExpiration,
        chatBanReason,
        chatBlockList
    }
}
