namespace Constants
{
    /// <summary>
    /// The emotes a player can send; each name is also the label shown in the emote wheel's
    /// preview.
    /// </summary>
    public enum Emote
    {
        Angry,
        Happy,
        Sad,
        Laugh,
        Love,
        Surprised,
        Cool,
        Wave
    }
}
