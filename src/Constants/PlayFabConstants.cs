namespace Constants
{
    /// <summary>
    /// Fixed ids of the game's PlayFab title content.
    /// </summary>
    public static class PlayFabConstants
    {
        /// <summary>
        /// Game item ids of the bundles that a Steam DLC grants; checked at login.
        /// </summary>
        public static readonly string[] DLCBUNDLES = { "dlc_starter_pack" };
    }
}
