// Stand-in for Steam (the host program) behind the game's SteamAbstractionLayer: a local user; it owns no DLC and buys nothing.
using System;
using System.Collections.Generic;

namespace Steam
{
    /// <summary>
    /// The local Steam user. A store page is only recorded, never bought from, and no DLC is owned.
    /// </summary>
    public static class SteamClient
    {
        /// <summary>The local user's 64-bit Steam id (settable by a test).</summary>
        public static ulong LocalSteamId { get; set; } = 76561197960265729UL;

        /// <summary>The local user's persona name (settable by a test).</summary>
        public static string LocalDisplayName { get; set; } = "SteamSnail";

        /// <summary>The app ids of the store pages the game asked to open, in order.</summary>
        public static List<uint> OpenedStorePages { get; } = new List<uint>();

        public static bool IsOverlayActive { get; private set; }

        public static event Action<bool> OverlayStateChanged;

        /// <summary>A ticket for the local user: the Steam id as 16 hex digits, the same on every call.</summary>
        public static string GetAuthSessionTicket() => LocalSteamId.ToString("x16");

        /// <summary>Records and logs the page and opens the overlay, as Steam would; nothing is bought.</summary>
        public static void OpenStorePage(uint appId)
        {
            OpenedStorePages.Add(appId);
            UnityEngine.Debug.Log("Steam store page: app " + appId);
            SetOverlay(true);
        }

        /// <summary>The player closes the overlay (host or test).</summary>
        public static void CloseOverlay() => SetOverlay(false);

        private static void SetOverlay(bool active)
        {
            IsOverlayActive = active;
            OverlayStateChanged?.Invoke(active);
        }
    }
}
