using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.UI.Headless;

namespace Snails.Tests
{
    /// <summary>Starts the host's first scene the way the program does, with settings in a temp folder.</summary>
    internal static class Game
    {
        public static string TempPath(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "snails-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        /// <summary>
        /// A new run of the program; the PlayFab title keeps its accounts in a file beside the
        /// PlayerPrefs, so a second run with the same PlayerPrefs finds them again.
        /// </summary>
        public static Session Start(string playerPrefs = null)
        {
            Engine.PlayerPrefsPath = playerPrefs ?? TempPath("PlayerPrefs.json");
            PlayFab.Headless.PlayFabTitle.StatePath = Path.Combine(Path.GetDirectoryName(Engine.PlayerPrefsPath), "PlayFab.json");
            Session session = new Session();
            session.Start();
            session.Frame();
            return session;
        }

        public static string Screen(this Session session)
        {
            return session.Execute("show");
        }

        public static GameObject Object(string name)
        {
            return Engine.AllGameObjects().FirstOrDefault(go => go != null && go.name == name);
        }
    }
}
