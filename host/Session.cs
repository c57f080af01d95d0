using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.UI.Headless;

namespace Host
{
    /// <summary>
    /// One run of the game: the scene and prefab table, the frames, and the typed commands
    /// (click, type, key, axis, join, wait, show, quit). Tests drive the same commands with a fixed time step.
    /// </summary>
    public class Session
    {
        public const float FrameTime = 1f / 30f;

        private readonly List<string> _heldButtons = new List<string>();
        private readonly List<Photon.Headless.RemoteClient> _snaillessPlayers = new List<Photon.Headless.RemoteClient>();
        private readonly Stopwatch _clock = new Stopwatch();

        /// <summary>Frames keep to the wall clock (the host); tests leave it off and step at once.</summary>
        public bool RealTime { get; set; }

        public bool Ended { get; private set; }

        /// <summary>Registers the scene and prefab table and loads the first scene.</summary>
        public void Start(string firstScene = Scenes.First)
        {
            Scenes.Register();
            Prefabs.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene(firstScene);
            _clock.Start();
        }

        /// <summary>Runs one frame; a key pressed before it is released after it.</summary>
        public void Frame()
        {
            if (RealTime)
            {
                int wait = (int)(FrameTime * 1000 - _clock.ElapsedMilliseconds);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
                _clock.Restart();
            }
            Engine.Step(FrameTime);
            foreach (string button in _heldButtons)
            {
                Engine.ReleaseButton(button);
            }
            _heldButtons.Clear();
            SpawnJoinedPlayers();
            Ended |= Engine.QuitRequested;
        }

        /// <summary>
        /// A joined player's game spawns its snail once the match map is up, as the other client would:
        /// 8 m in front of the player's own snail, facing it.
        /// </summary>
        private void SpawnJoinedPlayers()
        {
            Transform own = TeamSpawnManager.Instance != null && TeamSpawnManager.Instance.LocalSnail != null ? TeamSpawnManager.Instance.LocalSnail.transform : null;
            if (own == null)
            {
                return;
            }
            foreach (Photon.Headless.RemoteClient player in _snaillessPlayers.Where(p => p.InRoom))
            {
                player.Instantiate("Snail", own.position + own.forward * 8f, own.rotation * Quaternion.Euler(0f, 180f, 0f));
            }
            _snaillessPlayers.Clear();
        }

        /// <summary>Runs frames for the given game time.</summary>
        public void Wait(float seconds)
        {
            for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / FrameTime)) && !Ended; i++)
            {
                Frame();
            }
        }

        /// <summary>Carries out one typed command and returns what it prints.</summary>
        public string Execute(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return "";
            }
            string argument = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "click":
                    return Act(argument, UIInput.Click) ? "" : "nothing to click: " + argument;
                case "type":
                    string[] nameAndText = argument.Split(new[] { ' ' }, 2);
                    string text = nameAndText.Length > 1 ? nameAndText[1] : "";
                    return Act(nameAndText[0], go => UIInput.Type(go, text)) ? "" : "nothing to type into: " + nameAndText[0];
                case "key":
                    Engine.PressButton(argument);
                    _heldButtons.Add(argument);
                    Frame();
                    return "";
                case "axis":
                    string[] axis = argument.Split(' ');
                    Engine.SetAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
                    Frame();
                    return "";
                case "join":
                    try
                    {
                        _snaillessPlayers.Add(Photon.Headless.PhotonServer.Join(argument));
                    }
                    catch (InvalidOperationException e)
                    {
                        return e.Message;
                    }
                    Frame();
                    return "";
                case "wait":
                    Wait(float.Parse(argument, CultureInfo.InvariantCulture));
                    return "";
                case "show":
                    return string.Join(Environment.NewLine, UIInput.VisibleTexts());
                case "quit":
                    Quit();
                    return "";
                default:
                    return "unknown command: " + parts[0] + " (click NAME, type NAME TEXT, key BUTTON, axis NAME VALUE, join NAME, wait SECONDS, show, quit)";
            }
        }

        /// <summary>The player closes the game: Unity's quit, then the end of the run.</summary>
        public void Quit()
        {
            Application.Quit();
            Ended = true;
        }

        /// <summary>Finds an active object by name or by the end of its path ("Panel/Close").</summary>
        public static GameObject Find(string nameOrPath)
        {
            return Engine.AllGameObjects().Where(go => go != null && go.activeInHierarchy && PathEndsWith(go, nameOrPath)).FirstOrDefault();
        }

        private static bool PathEndsWith(GameObject go, string nameOrPath)
        {
            Transform t = go.transform;
            string[] names = nameOrPath.Split('/');
            for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || t.name != names[i])
                {
                    return false;
                }
            }
            return true;
        }

        private bool Act(string name, Func<GameObject, bool> action)
        {
            GameObject target = Find(name);
            bool done = target != null && action(target);
            Frame();
            return done;
        }
    }
}
