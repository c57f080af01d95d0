/// <summary>
/// This should be one of the first services we make available to developers to use. 
/// </summary>
/// 
/// <remarks> 
/// 
/// This class is not meant to be extended or changed, unless the underlying authentication
/// method provided by the backend is no longer provided.
/// 
/// At the time of writing, if a player is successfully authenticated, a session ticket will
/// be provided to the player.
/// </remarks>
/// 
public abstract class OwrNetworkLogin: NetworkLogin
{
    #region Abstract Properties
    /// <summary>
    /// Set by implementations once authentication succeeds.
    /// </summary>
    public abstract string SessionTicket { get; protected set; }
    public abstract string UserId { get; }
    #endregion

    #region Abstract Functions
    /// <summary>
    /// Results are reported through the events inherited from NetworkLogin.
    /// </summary>
    public abstract void LinkEmailAccount(string email, string password);
    public abstract void LoginWithSteam(string ticket);
    #endregion
}
