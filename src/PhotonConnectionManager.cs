using Utils;

/// <summary>
/// The game's link to Photon, kept across scenes. A copy brought in again by the first scene is
/// destroyed, so the token survives a return to the start.
/// </summary>
public class PhotonConnectionManager : PersistentMonoBehaviourSingleton<PhotonConnectionManager>
{
    /// <summary>
    /// Set by PlayFabLogin after each login; Photon's custom authentication takes it with the
    /// PlayFab id.
    /// </summary>
    public string PhotonCustomAuthenticationToken { get; set; }
}
