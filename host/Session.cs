using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using ExitGames.Client.Photon;
using Node.Headless;
using Photon.Headless;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.UI.Headless;

namespace Host
{
    /// <summary>
    /// One run of the game: the scene and prefab table, the frames, and the typed commands
    /// (click, type, key, axis, keyboard, join, leave, say, hit, emote, kick, ban, drop, drag, hover, wait, show, quit).
    /// Tests drive the same commands with a fixed time step. The other players' games and the network are not run
    /// here: join, leave, say, hit, emote, kick, ban and drop send what they would send, through the stand-ins' servers.
    /// </summary>
    public class Session
    {
        public const float FrameTime = 1f / 30f;

        private readonly List<string> _heldButtons = new List<string>();
        private readonly List<string> _releasedButtons = new List<string>();
        private readonly Dictionary<string, RemoteClient> _players = new Dictionary<string, RemoteClient>();
        private readonly Dictionary<string, Node.IChatClient<ChatMessage>> _chatters = new Dictionary<string, Node.IChatClient<ChatMessage>>();
        private readonly List<RemoteClient> _snaillessPlayers = new List<RemoteClient>();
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
            _releasedButtons.Clear();
            foreach (string button in _heldButtons)
            {
                Engine.ReleaseButton(button);
                _releasedButtons.Add(button);
            }
            _heldButtons.Clear();
            SpawnJoinedPlayers();
            Ended |= Engine.QuitRequested;
        }

        /// <summary>
        /// A joined player's game spawns its snail once the player's own snail is up in the same room (the lobby or
        /// the match map), as the other client would: 8 m in front of the player's own snail, facing it. On a match
        /// map it then tells the room that it is in the match.
        /// </summary>
        private void SpawnJoinedPlayers()
        {
            GameObject own = OwnSnail();
            _snaillessPlayers.RemoveAll(p => !p.InRoom);
            if (own == null || !PhotonNetwork.inRoom)
            {
                return;
            }
            foreach (RemoteClient player in _snaillessPlayers.Where(p => p.Room.Name == PhotonNetwork.room.Name).ToList())
            {
                player.Instantiate("Snail", own.transform.position + own.transform.forward * 8f, own.transform.rotation * Quaternion.Euler(0f, 180f, 0f));
                if (TeamSpawnManager.Instance != null)
                {
                    player.SetCustomProperties(new Hashtable { { GameMode.IN_MATCH_PROPERTY, true } });
                }
                _snaillessPlayers.Remove(player);
            }
        }

        /// <summary>The player's own snail: the match's TeamSpawnManager spawned it, or else the lobby's SpawnManager.</summary>
        private static GameObject OwnSnail()
        {
            SpawnManager spawner = TeamSpawnManager.Instance != null ? TeamSpawnManager.Instance : SpawnManager.IsInstantiated ? SpawnManager.Instance : null;
            return spawner != null ? spawner.LocalSnail : null;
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
                    if (_releasedButtons.Contains(argument))
                    {
                        // The last press's release arrives on the next frame; the new press comes after it.
                        Frame();
                    }
                    Engine.PressButton(argument);
                    _heldButtons.Add(argument);
                    Frame();
                    return "";
                case "axis":
                    string[] axis = argument.Split(' ');
                    Engine.SetAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
                    Frame();
                    return "";
                case "keyboard":
                    bool typed = TouchScreenKeyboard.Submit(argument);
                    Frame();
                    return typed ? "" : "no on-screen keyboard is open";
                case "join":
                    return Join(argument);
                case "leave":
                    return Leave(argument);
                case "say":
                    string[] nameAndMessage = argument.Split(new[] { ' ' }, 2);
                    return Say(nameAndMessage[0], nameAndMessage.Length > 1 ? nameAndMessage[1] : "");
                case "hit":
                    string[] nameAndDamage = argument.Split(' ');
                    return Hit(nameAndDamage[0], float.Parse(nameAndDamage[1], CultureInfo.InvariantCulture));
                case "emote":
                    string[] nameAndEmote = argument.Split(' ');
                    return Emote(nameAndEmote[0], nameAndEmote.Length > 1 ? nameAndEmote[1] : "");
                case "kick":
                    return Moderate(argument, Enums.ChatActions.kick, null, null);
                case "ban":
                    string[] ban = argument.Split(new[] { ' ' }, 3);
                    return Moderate(ban[0], Enums.ChatActions.ban, ban.Length > 1 ? ban[1] : "", ban.Length > 2 ? ban[2] : "");
                case "drop":
                    PhotonServer.DropConnection();
                    Frame();
                    return "";
                case "drag":
                    string[] drag = argument.Split(' ');
                    Vector2 delta = new Vector2(float.Parse(drag[1], CultureInfo.InvariantCulture), float.Parse(drag[2], CultureInfo.InvariantCulture));
                    return Act(drag[0], go => UIInput.Drag(go, delta, Frame)) ? "" : "nothing to drag: " + drag[0];
                case "hover":
                    return Act(argument, UIInput.Hover) ? "" : "nothing to hover: " + argument;
                case "wait":
                    Wait(float.Parse(argument, CultureInfo.InvariantCulture));
                    return "";
                case "show":
                    return string.Join(Environment.NewLine, UIInput.VisibleTexts());
                case "quit":
                    Quit();
                    return "";
                default:
                    return "unknown command: " + parts[0] + " (click NAME, type NAME TEXT, key BUTTON, axis NAME VALUE, keyboard TEXT, join NAME, leave NAME, say NAME TEXT, hit NAME DAMAGE, emote NAME EMOTE, kick NAME, ban NAME UNTIL REASON, drop, drag NAME DX DY, hover NAME, wait SECONDS, show, quit)";
            }
        }

        /// <summary>
        /// NAME's game joins the player's current room: it publishes its default loadout, connects to chat and joins
        /// "general"; its snail follows once the player's own snail is up. A NAME already joined moves to this room.
        /// </summary>
        private string Join(string name)
        {
            RemoteClient player;
            try
            {
                player = PhotonServer.Join(name);
            }
            catch (InvalidOperationException e)
            {
                return e.Message;
            }
            RemoteClient earlier;
            if (_players.TryGetValue(name, out earlier))
            {
                earlier.Leave();
            }
            _players[name] = player;
            SnailLoadout loadout = new SnailLoadout();
            loadout.SetDefaultLoadout();
            player.SetCustomProperties(new Hashtable { { PhotonPlayerExtensions.LOADOUT_PROPERTY, loadout.Serialize() } });
            _snaillessPlayers.Add(player);
            if (!_chatters.ContainsKey(name))
            {
                _chatters[name] = ChatServer.Connect<ChatMessage>(name);
                _chatters[name].Subscribe(new[] { "general" }, 0);
            }
            Frame();
            return "";
        }

        /// <summary>NAME's game leaves the room and the chat.</summary>
        private string Leave(string name)
        {
            if (!_players.ContainsKey(name))
            {
                return "no joined player: " + name;
            }
            _players[name].Leave();
            _players.Remove(name);
            _chatters[name].Disconnect();
            _chatters.Remove(name);
            Frame();
            return "";
        }

        /// <summary>NAME's chat window sends a message to "general".</summary>
        private string Say(string name, string text)
        {
            if (!_chatters.ContainsKey(name))
            {
                return "no joined player: " + name;
            }
            _chatters[name].PublishMessage("general", new ChatMessage("general", name, "", text));
            Frame();
            return "";
        }

        /// <summary>
        /// NAME's game hits the player's snail: its weapon's damage goes to the snail's owner by the ApplyDamage RPC,
        /// hitting the side of the snail that faces NAME's snail.
        /// </summary>
        private string Hit(string name, float damage)
        {
            GameObject own = OwnSnail();
            if (!_players.ContainsKey(name) || own == null)
            {
                return "no joined player or no snail to hit: " + name;
            }
            RemoteClient player = _players[name];
            IPlayer shooter = IdManager.GetPlayer(player.Player);
            Vector3 from = shooter != null ? shooter.transform.position : own.transform.position + own.transform.forward;
            Vector3 hitPoint = own.transform.position + (from - own.transform.position).normalized;
            player.Rpc(own.GetComponent<PhotonView>().viewID, "ApplyDamage", PhotonNetwork.player, damage, player.Player, hitPoint);
            Frame();
            return "";
        }

        /// <summary>NAME's emote wheel broadcasts the emote of that name to the room.</summary>
        private string Emote(string name, string emote)
        {
            Constants.Emote type;
            if (!_players.ContainsKey(name) || !EmoteBroadcaster.IsInstantiated || !Enum.TryParse(emote, true, out type))
            {
                return "no joined player, emotes or emote: " + name + " " + emote + " (" + string.Join(", ", Enum.GetNames(typeof(Constants.Emote))) + ")";
            }
            _players[name].Rpc(EmoteBroadcaster.Instance.photonView.viewID, "RpcTriggerEmote", PhotonTargets.All, _players[name].Player, type);
            Frame();
            return "";
        }

        /// <summary>
        /// NAME, a chat moderator, sends the player a private action message through NAME's chat client: a kick, or a
        /// ban until the given time (as 2099-01-01T00:00:00Z) for the given reason. NAME's id is its Photon user id, cut
        /// to a PlayFab id's form.
        /// </summary>
        private string Moderate(string name, Enums.ChatActions action, string until, string reason)
        {
            if (!_chatters.ContainsKey(name))
            {
                return "no joined player: " + name;
            }
            string id = _players[name].Player.UserId.Replace("-", "").Substring(0, 16).ToUpperInvariant();
            ChatMessage message = new ChatMessage(UserManager.CurrentUser.GamerTag, name, id, "") { Action = action };
            if (action == Enums.ChatActions.ban)
            {
                message.ActionParameters[Enums.PlayerDataKeys.chatBanExpiration.ToString()] = until;
                message.ActionParameters[Enums.PlayerDataKeys.chatBanReason.ToString()] = reason;
            }
            _chatters[name].SendPrivateMessage(message.Channel, message);
            Frame();
            return "";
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
