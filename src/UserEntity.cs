/// <summary>
/// The local player's account as the game knows it: ids, display name and linked accounts.
/// </summary>
public class UserEntity
{
    public string GamerTag { get; set; }
    public string UserId { get; set; }
    public string Catalog { get; set; }
    public string FacebookId { get; set; }

    /// <summary>
    /// True when the account has a username and password, so it can be used from another device.
    /// </summary>
    public bool HasUniversalAccount { get; set; }

    public bool IsLinkedToFacebook { get; set; }
    public bool IsLinkedToEmail { get; set; }
    public bool IsLinkedToGameCenter { get; set; }
}
