namespace Constants
{
    /// <summary>
    /// PlayerPrefs keys; each enum name is the key it is stored under.
    /// </summary>
    public static class PlayerPrefConstants
    {
        /// <summary>
        /// One key per setting in the settings menu. MusicVolume and SoundEffectsVolume are the
        /// keys AudioManager reads its volumes from.
        /// </summary>
        public enum GameSettings
        {
            QualityLevel,
            Resolution,
            Fullscreen,
            HighQualityToggle,
            AnisotropicFiltering,
            AntiAliasing,
            ShadowResolution,
            TextureQuality,
            VSync,
            MasterVolume,
            MusicVolume,
            SoundEffectsVolume
        }
    }
}
