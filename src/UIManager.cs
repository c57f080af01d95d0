/// <summary>
/// Game-wide UI state that input handlers check before they act.
/// </summary>
public static class UIManager
{
    #region properties

    private static bool _chatOpened = false;

    /// <summary>
    /// True while the chat input is open, so keys typed into chat do not toggle panels or the
    /// cursor lock.
    /// </summary>
    public static bool ChatOpened
    {
        get { return _chatOpened; }
        internal set { _chatOpened = value; }
    }

    #endregion properties
}
