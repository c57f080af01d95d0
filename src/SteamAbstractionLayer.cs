using System;

/// <summary>
/// The game's wrapper over Steam: the user's ticket, id and name, the overlay and the DLC store.
/// </summary>
public static class SteamAbstractionLayer
{
    #region events

    /// <summary>
    /// Raised when Steam reports a kit bought through its overlay.
    /// </summary>
    public static event Action<BundleProfile> DLCPurchased;

    public static event Action<bool> SteamOverlayStateChanged
    {
        add { Steam.SteamClient.OverlayStateChanged += value; }
        remove { Steam.SteamClient.OverlayStateChanged -= value; }
    }

    #endregion events


    #region PublicFunctions

    public static string GetAuthSessionTicket()
    {
        return Steam.SteamClient.GetAuthSessionTicket();
    }

    public static string GetDisplayName()
    {
        return Steam.SteamClient.LocalDisplayName;
    }

    public static ulong GetSteamId()
    {
        return Steam.SteamClient.LocalSteamId;
    }

    public static void OpenSteamDLCStorePage(uint appId)
    {
        Steam.SteamClient.OpenStorePage(appId);
    }

    #endregion PublicFunctions
}
