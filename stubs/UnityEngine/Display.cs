// Stand-in for UnityEngine (headless engine): Screen, Cursor, SystemInfo, QualitySettings.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        /// <summary>
        /// Fixed list of three 60 Hz modes, whereas Unity reports the modes the attached display
        /// actually supports.
        /// </summary>
        static readonly Resolution[] _resolutions =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static Resolution[] resolutions => (Resolution[])_resolutions.Clone();
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        /// <summary>
        /// The preferred refresh rate is ignored here, and currentResolution always reports 60 Hz;
        /// Unity applies the requested rate when the display supports it.
        /// </summary>
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) => SetResolution(w, h, full);
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class SystemInfo
    {
        static string _id;
        /// <summary>A stable id per machine: a hash of the machine and user names.</summary>
        public static string deviceUniqueIdentifier => _id ??= Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
        /// <summary>
        /// These report fixed values, such as 8192 MB of memory and 0 MB of graphics memory, where
        /// Unity reports the real hardware.
        /// </summary>
        public static string deviceModel => "Headless PC";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string processorType => "Generic CPU";
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => 8192;
        public static string graphicsDeviceName => "Headless";
        public static int graphicsMemorySize => 0;
    }

    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }
    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }

    public static class QualitySettings
    {
        static int _level = 3;
        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int GetQualityLevel() => _level;
        public static void SetQualityLevel(int index) => _level = Mathf.Clamp(index, 0, names.Length - 1);
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => SetQualityLevel(index);
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static int antiAliasing { get; set; }
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
        public static int masterTextureLimit { get; set; }
        public static int vSyncCount { get; set; } = 1;
    }
}
