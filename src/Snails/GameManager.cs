using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Snails
{
	/// <summary>
	/// Persistent Singleton attached to GameManager photon sibling.
	/// Handles Photon syncing per player for current game state and properties that must persist across scenes.
	/// GameManager also has a reference to the reference GameMode class and uses the reference for calculations.
	/// Events from GameMode are propagated via raise methods.
	/// </summary>
	public class GameManager : Utils.PersistentMonoBehaviourSingleton<GameManager> {

		/// <summary>
		/// Flag to pass escape key to menus and pause down the line.
		/// </summary>
		public static bool EscapeConsumed = false;

		public static bool IsPaused = false;

		private static bool _acceptMovementInput = true;
		public static bool AcceptMovementInput {
			// Pausing blocks movement whatever the flag holds.
			get { return !IsPaused && _acceptMovementInput; }
			set { _acceptMovementInput = value; }
		}

		[SerializeField]
		private Rewired.UI.ControlMapper.ControlMapper _controlMapper;
		public Rewired.UI.ControlMapper.ControlMapper ControlMapper {
			get { return _controlMapper; }
		}

		[SerializeField]
		private GameObject _matchEntitiesPrefab;
		public GameObject MatchEntitiesPrefab {
			get { return _matchEntitiesPrefab; }
		}

		[SerializeField]
		private ToggledUIPopup _disconnectedPropup;
		
		private GameMode _gameMode;
		public GameMode GameMode {
			get { return _gameMode; }
		}

		public bool HasGameMode {
			get { return _gameMode != null; }
		}

		private Enums.LobbySpawn _lobbySpawn;

		private PhotonView _photonView;

		#region Photon Network stuff and Singleton methods


		[SerializeField]
		private int _photonNetworkGameVersion = 1;
		/// <summary>
		/// Start copies the serialized version into a static cache so the static accessors work
		/// without an instance. Before Start they read 1.
		/// </summary>
		private static int _photonNetworkGameVersionNumberChache = 1;
		public static int PhotonNetworkGameVersionNumber { get { return _photonNetworkGameVersionNumberChache; } }
		public static string PhotonNetworkGameVersion { get { return PhotonNetworkGameVersionNumber.ToString();  } }
		
		/// <summary>
		/// Exits the application.
		/// </summary>
		public void Quit()
		{
			Application.Quit();
		}

		public void LoadLobby(Enums.LobbySpawn spawnLocation)
		{
			_lobbySpawn = spawnLocation;
			// The handler stays attached until the Lobby scene loads. Scenes loaded in between
			// still log a lobby join.
			SceneManager.sceneLoaded += LobbySceneLoaded;
			MatchMakingManager.LoadLobby();
		}

		private void LobbySceneLoaded(Scene scene, LoadSceneMode mode)
		{
			UserManager.LogLobbyJoined();
			if (scene.name == Constants.SceneNames.Scenes.Lobby.ToString())
			{
				SceneManager.sceneLoaded -= LobbySceneLoaded;
				IsPaused = false;
				LobbyManager.Instance.SpawnPlayerObject(_lobbySpawn);
			}
		}


		#endregion

		#region Game Callback Proxy Methods 

		/// <summary>
		/// The proxy events attach only while a game mode exists. Handlers added earlier are
		/// dropped, and a new game mode from CreateGameMode does not carry them over.
		/// </summary>
		public event Action OnMatchStarted
		{
			add
			{
				if (HasGameMode)
				{
					_gameMode.OnMatchStarted += value;
				}
			}
			remove
			{
				if (HasGameMode)
				{
					_gameMode.OnMatchStarted -= value;
				}
			}
		}
		public event Action<Enums.TeamNumbers> OnMatchEnded
		{
			add
			{
				if (HasGameMode)
				{
					_gameMode.OnMatchEnded += value;
				}
			}
			remove
			{
				if (HasGameMode)
				{
					_gameMode.OnMatchEnded -= value;
				}
			}
		}
		public event Action<float, bool> UpdateGameTime {
			add {
				if (HasGameMode) {
					_gameMode.UpdateGameTime += value;
				}
			}
			remove {
				if (HasGameMode) {
					_gameMode.UpdateGameTime -= value;
				}
			}
		}
		public event Action<PhotonPlayer> PlayerConnectedToMatch
		{
			add
			{
				if (HasGameMode)
				{
					_gameMode.PlayerConnectedToMatch += value;
				}
			}
			remove
			{
				if (HasGameMode)
				{
					_gameMode.PlayerConnectedToMatch -= value;
				}
			}
		}
		public event Action<DamageInfo> PlayerKilled
		{
			add
			{
				_playerKilled += value;
			}
			remove
			{
				_playerKilled -= value;
			}
		}
		/// <summary>
		/// Kill handlers live on the manager itself, so they survive game mode changes.
		/// </summary>
		protected Action<DamageInfo> _playerKilled;
		public void RaisePlayerKilled(DamageInfo info)
		{
			if (_playerKilled != null)
			{
				_playerKilled(info);
			}
		}

		#endregion


		public static bool MatchInProgress
		{
			// The instantiation check keeps this getter from creating the singleton.
			get { return GameManager.IsInstantiated && GameManager.Instance.HasGameMode && GameManager.Instance.GameMode.MatchInProgress; }
		}


		public Enums.TeamNumbers WinningTeam
		{
			get { return HasGameMode ? _gameMode.CheckWinner() : Enums.TeamNumbers.Spectator; }
		}
		
		private void Start() 
		{
			_photonNetworkGameVersionNumberChache = _photonNetworkGameVersion;
			
			_photonView = GetComponent<PhotonView>();
			if (_photonView == null)
			{
				Debug.LogError("_photonView is null");
				return;
			}
			
			// A fixed view id lets every client's manager receive the same RPCs.
			_photonView.viewID = 977;

			PhotonConnectionManager.Instance.JoinedRoom += JoinedRoom;
			PhotonConnectionManager.Instance.LeftRoom += LeftRoom;
			PhotonConnectionManager.Instance.DisconnectedFromPhoton += OnDisconnectedFromPhoton;
		}

		private void OnDisconnectedFromPhoton()
		{
			// Show Popup stating disconnect happened
			_disconnectedPropup.Display("Lost connection to game servers. Please reconnect.");
		}

		private void LeftRoom()
		{
			IdManager.ClearLists();
		}

		private void JoinedRoom(Room room)
		{
			// Set online game mode data for local version
			if (room == null)
			{
				return;
			}

			var roomProperties = room.CustomProperties;

			// Lobby rooms carry no match settings and are skipped.
			if (roomProperties.ContainsKey("LobbyRoom") && (bool)roomProperties["LobbyRoom"])
			{
				return;
			}

			if (!roomProperties.ContainsKey("GameMode") ||
				!roomProperties.ContainsKey("FF") ||
				!roomProperties.ContainsKey("TeamCount") ||
				!roomProperties.ContainsKey("Started") ||
				!roomProperties.ContainsKey("Level") ||
				!roomProperties.ContainsKey("MatchLength"))
			{
				Debug.LogWarning("GameManager.cs, JoinGame(Room): One of the room properties for the game is not set.");
				// Sending to All makes every client in the room, this one included, leave.
				_photonView.RPC("RpcLeaveCorruptRoom", PhotonTargets.All);
				return;            // Not all the room settings we need were found
			}

			// Get gamemodetype
			var gmType = (Enums.GameModeType)System.Enum.Parse(typeof(Enums.GameModeType), (string)room.CustomProperties["GameMode"]);

			// Get friendly fire
			var ff = (bool)room.CustomProperties["FF"];

			// Get team count
			var tc = (int)room.CustomProperties["TeamCount"];

			// Get started
			var started = (bool)room.CustomProperties["Started"];
			
			// Get level
			var level = (string)room.CustomProperties["Level"];

			// Get match length
			var matchLength = 0f;
			// Non-timed modes always get a length of 0. A non-positive stored length also stays 0.
			if (gmType == Enums.GameModeType.TimedMatch && roomProperties.ContainsKey("MatchLength"))
			{
				if ((float)room.CustomProperties["MatchLength"] > 0)
				{
					matchLength = (float)room.CustomProperties["MatchLength"];
				}
			}
			
			GameSettingsManager.Instance.CurrentGameMode = gmType;
			GameSettingsManager.Instance.FriendlyFire = ff;
			GameSettingsManager.Instance.NumberOfTeams = tc;
			GameSettingsManager.Instance.GameStarted = started;
			GameSettingsManager.Instance.LevelName = level;
			GameSettingsManager.Instance.MatchLength = matchLength;
			CreateGameMode(tc, gmType, ff);
			// An unknown type leaves no game mode to take the length.
			if (HasGameMode)
			{
				_gameMode.MatchLength = matchLength;
			}
		}

		bool _isLeavingRoom;
		[PunRPC]
		private void RpcLeaveCorruptRoom()
		{
			// The guard stops repeated RPCs from starting the leave sequence again.
			if (_isLeavingRoom == false)
			{
				_isLeavingRoom = true;
				FlagRoomCorruptAndLeave();
			}
		}
		
		private void FlagRoomCorruptAndLeave()
		{
			// Flag room as corrupt so no one else joins, all should see and leave room
			var corruptFlagProp = new ExitGames.Client.Photon.Hashtable();
			corruptFlagProp.Add("RoomCorrupt", true);
			// The corrupt flag is set on the room so other clients can see it.
			PhotonNetwork.room.SetCustomProperties(corruptFlagProp, null, false);

			PhotonConnectionManager.Instance.LeftRoom -= LeftCorruptRoom;
			PhotonConnectionManager.Instance.LeftRoom += LeftCorruptRoom;
			StartCoroutine(LeaveCorruptRoom());
		}

		private System.Collections.IEnumerator LeaveCorruptRoom()
		{
			ScreenFaderController.Instance.FadeInOnSceneLoad = true;
			// The screen fades for one second before matchmaking is quit.
			yield return ScreenFaderController.Instance.FadeOutRoutine(1f);
			MatchMakingManager.QuitMatchMaking();
		}

		private void LeftCorruptRoom()
		{
			PhotonConnectionManager.Instance.LeftRoom -= LeftCorruptRoom;
			// The guard is cleared only once the room is actually left, so a later corrupt room
			// can be left again.
			_isLeavingRoom = false;
		}
		
		/// <summary>
		/// Creates the game mode given the game mode type. Should be called after joining a session, otherwise no related room
		/// variables will be set.
		/// </summary>
		/// <param name="numberOfTeams"> The number of teams in normal play. </param>
		/// <param name="gameModeType">  Type of the game mode. </param>
		/// <param name="friendlyFire">  True to friendly fire. </param>
		/// <returns> The newly created GameMode </returns>
		public GameMode CreateGameMode(int numberOfTeams, Enums.GameModeType gameModeType, bool friendlyFire) {

			if (HasGameMode) {
				// Destroy takes effect at the end of the frame, so the field lets go of it now.
				Destroy(_gameMode);
				_gameMode = null;
			}

			switch (gameModeType) {

				case Enums.GameModeType.TimedMatch:
					_gameMode = gameObject.AddComponent<TimedMatch>();
					break;

				// An unknown type creates no new game mode.
				default:
					Debug.LogWarning("GameManager: CreateGameMode, no case found for game mode type " + gameModeType);
					break;
			}

			TeamManager.Instance.NumberOfTeams = numberOfTeams;
			TeamManager.Instance.Init();
			
			return _gameMode;
		}

		/// <summary>
		/// Starts the game.
		/// </summary>
		public void StartGame()
		{
			if (HasGameMode)
			{
				// The default countdown is 10 seconds.
				_gameMode.StartGame(10f);
			}
		}

		public void StartGame(float countdownTimer)
		{
			if (HasGameMode)
			{
				_gameMode.StartGame(countdownTimer);
			}
		}

		/// <summary>
		/// Fires when the local player quits the game. This is called from the pause menu.
		/// </summary>
		public void LeaveGame()
		{
			if (HasGameMode)
			{
				if (_gameMode.MatchHasStarted)
				{
					// A leave is recorded only if the match had already started.
					PlayerInfoManager.Instance.RecordPlayerLeftGame();
				}
				_gameMode.LeaveGame();
			}

			SceneLoader.LoadLobby();
		}

		/// <summary>
		/// Kills the GameMode object from this game. Players will no longer have access to the GameMode of this game.
		/// </summary>
		public void DestroyGameMode()
		{
			if (HasGameMode)
			{
				Destroy(_gameMode);
				_gameMode = null;
			}
		}
	}
}
