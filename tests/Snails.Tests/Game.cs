using System;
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

        /// <summary>
        /// A first run as a player plays it, up to the lobby: the age gate passed (born December 2000),
        /// a new account for this device, a display name, the lobby room joined and the snail spawned.
        /// </summary>
        public static Session LogInToLobby(string displayName = "Slimey", string playerPrefs = null)
        {
            Session session = PastTheAgeGate(playerPrefs);
            session.Execute("click DeviceLogin");
            session.Wait(1f);
            session.Execute("type DisplayName " + displayName);
            session.Execute("click SubmitName");
            session.WaitFor(() => SpawnManager.IsInstantiated && SpawnManager.Instance.LocalSnail != null);
            session.Wait(0.5f);
            return session;
        }

        /// <summary>A first run up to the account popup: the age gate passed (born December 2000).</summary>
        public static Session PastTheAgeGate(string playerPrefs = null)
        {
            Session session = Start(playerPrefs);
            session.Wait(2f);
            session.Execute("click OK");
            session.Execute("click ConsentToggle");
            session.Execute("click ConsentButton");
            return session;
        }

        /// <summary>Runs frames until the condition holds, for at most the given game time.</summary>
        public static bool WaitFor(this Session session, Func<bool> condition, float seconds = 20f)
        {
            for (float t = 0f; t < seconds && !condition(); t += Session.FrameTime)
            {
                session.Frame();
            }
            return condition();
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
