namespace Enums
{
    /// <summary>
    /// The game's currencies. Each name is the PlayFab currency code, parsed from and sent to the
    /// server as is, and names the sprite "Sprites/Currency/{name}". None (0) is no currency: a cost
    /// keyed only by it counts as no cost. RM is real money, in hundredths.
    /// </summary>
    public enum CurrencyType
    {
        None = 0,
        ST,
        GP,
        GM,
        PT,
        RM
    }
}
