using System;
using System.Collections;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using System.Collections.Generic;
using Snails;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs a match in the current Photon room; added to the GameManager's object when a match room
/// is joined. The master client puts every player on a team (player property "Team") and starts
/// the game by setting the room's "Started" and "MatchStartTime". Each client loads the map
/// ("Level") once that server time is reached, marks itself "InMatch", decides the end and the
/// winner from the shared clock and the team scores, reports the match, and goes back to the
/// lobby.
/// </summary>
public abstract class GameMode : Photon.PunBehaviour
{
	public const string STARTED_PROPERTY = "Started";
	public const string MATCH_START_TIME_PROPERTY = "MatchStartTime";
	public const string LEVEL_PROPERTY = "Level";
	public const string HAS_ENDED_PROPERTY = "HasEnded";
	public const string IN_MATCH_PROPERTY = "InMatch";

	private const float LOADING_POPUP_SECONDS = 1f;
	private const float RETURN_TO_LOBBY_SECONDS = 10f;

	#region Events

	public event Action OnMatchStarted;
	public event Action<Enums.TeamNumbers> OnMatchEnded;
	/// <summary>
	/// Every frame: the seconds left, and whether the match clock runs (false while waiting for
	/// the start, when the seconds count down to it).
	/// </summary>
	public event Action<float, bool> UpdateGameTime;
	public event Action<PhotonPlayer> PlayerConnectedToMatch;
	public event Action AllPlayersConnectedToMatch;

	#endregion

	private readonly HashSet<int> _playersInMatch = new HashSet<int>();
	private bool _loadingMap;
	private bool _leftGame;
	private string _levelName;
	private float _timeMatchJoined;

	/// <summary>
	/// Seconds a match lasts; 0 means no time limit.
	/// </summary>
	public float MatchLength { get; set; }

	/// <summary>
	/// True once the local player is in the match map.
	/// </summary>
	public bool MatchHasStarted { get; private set; }

	public bool MatchHasEnded { get; private set; }

	public bool MatchInProgress
	{
		get { return MatchHasStarted && !MatchHasEnded; }
	}

	/// <summary>
	/// True once every player in the room has loaded the map.
	/// </summary>
	public bool AllPlayersAreConnectedToMatch { get; private set; }

	/// <summary>
	/// The room's match start, in Photon server time; a room not yet started has none.
	/// </summary>
	protected double? MatchStartTime
	{
		get
		{
			if (!PhotonNetwork.inRoom)
			{
				return null;
			}
			Hashtable properties = PhotonNetwork.room.CustomProperties;
			if (!(properties[STARTED_PROPERTY] is bool) || !(bool)properties[STARTED_PROPERTY] || !(properties[MATCH_START_TIME_PROPERTY] is double))
			{
				return null;
			}
			return (double)properties[MATCH_START_TIME_PROPERTY];
		}
	}

	#region Unity Functions

	protected virtual void Start()
	{
		PhotonConnectionManager.Instance.PhotonPlayerConnected += HandlePlayerConnected;
		PhotonConnectionManager.Instance.PhotonPlayerDisconnected += HandlePlayerDisconnected;
		PhotonConnectionManager.Instance.PhotonPlayerSettingsChanged += HandlePlayerSettingsChanged;
		PhotonConnectionManager.Instance.LeftRoom += HandleLeftRoom;
		SceneManager.sceneLoaded += HandleSceneLoaded;

		// Players who got their team before this client joined are not announced again.
		foreach (PhotonPlayer player in PhotonNetwork.playerList)
		{
			int teamId = player.TeamId();
			if (teamId >= 0 && teamId < TeamManager.Instance.NumberOfTeams)
			{
				TeamManager.Instance.SetPlayerTeam(player, teamId);
			}
			HandlePlayerSettingsChanged(player);
		}

		if (PhotonNetwork.isMasterClient)
		{
			AssignTeams();
		}
	}

	protected virtual void Update()
	{
		if (_leftGame || !PhotonNetwork.inRoom)
		{
			return;
		}

		if (!MatchHasStarted)
		{
			double? startTime = MatchStartTime;
			if (!_loadingMap && startTime.HasValue && PhotonNetwork.time >= startTime.Value)
			{
				LoadMap();
			}
			return;
		}

		if (!MatchHasEnded && IsMatchOver())
		{
			EndMatch();
		}
	}

	protected virtual void OnDestroy()
	{
		SceneManager.sceneLoaded -= HandleSceneLoaded;
		if (PhotonConnectionManager.IsInstantiated)
		{
			PhotonConnectionManager.Instance.PhotonPlayerConnected -= HandlePlayerConnected;
			PhotonConnectionManager.Instance.PhotonPlayerDisconnected -= HandlePlayerDisconnected;
			PhotonConnectionManager.Instance.PhotonPlayerSettingsChanged -= HandlePlayerSettingsChanged;
			PhotonConnectionManager.Instance.LeftRoom -= HandleLeftRoom;
		}
	}

	#endregion

	#region Public Functions

	/// <summary>
	/// Starts the match countdownSeconds from now on every client. Only the first call in a room
	/// counts: the room's "Started" must still be false on the server.
	/// </summary>
	public void StartGame(float countdownSeconds)
	{
		if (!PhotonNetwork.inRoom || MatchStartTime.HasValue)
		{
			return;
		}

		Hashtable start = new Hashtable();
		start[STARTED_PROPERTY] = true;
		start[MATCH_START_TIME_PROPERTY] = PhotonNetwork.time + countdownSeconds;
		Hashtable notStarted = new Hashtable();
		notStarted[STARTED_PROPERTY] = false;
		PhotonNetwork.room.SetCustomProperties(start, notStarted, false);
	}

	/// <summary>
	/// The team with the highest score wins, then the one with more kills; otherwise a draw.
	/// Without teams nobody wins (Spectator).
	/// </summary>
	public virtual Enums.TeamNumbers CheckWinner()
	{
		Dictionary<int, Team> teams = TeamManager.Instance.Teams;
		if (teams == null || teams.Count == 0)
		{
			return Enums.TeamNumbers.Spectator;
		}

		Team best = null;
		bool draw = false;
		foreach (Team team in teams.Values)
		{
			if (best == null || team.Score > best.Score || (team.Score == best.Score && team.Kills > best.Kills))
			{
				best = team;
				draw = false;
			}
			else if (team.Score == best.Score && team.Kills == best.Kills)
			{
				draw = true;
			}
		}
		return draw ? Enums.TeamNumbers.None : (Enums.TeamNumbers)best.TeamId;
	}

	/// <summary>
	/// The local player quits the match: this client stops running it and leaves the room.
	/// </summary>
	public void LeaveGame()
	{
		_leftGame = true;
		ClearLocalMatchProperties();
		PhotonConnectionManager.Instance.LeaveRoom();
	}

	#endregion

	#region Match Flow

	/// <summary>
	/// True when the match is over by this mode's rule.
	/// </summary>
	protected abstract bool IsMatchOver();

	protected void RaiseUpdateGameTime(float seconds, bool matchClockRunning)
	{
		if (UpdateGameTime != null)
		{
			UpdateGameTime(seconds, matchClockRunning);
		}
	}

	private void LoadMap()
	{
		_loadingMap = true;
		_levelName = (string)PhotonNetwork.room.CustomProperties[LEVEL_PROPERTY];
		PlayerInfoManager.Instance.ClearKillHistory();
		UIMatchLoadingPopup.ShowLoadingPopup();
		SceneLoader.LoadMap(_levelName);
	}

	private void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (!_loadingMap || scene.name != _levelName)
		{
			return;
		}

		_loadingMap = false;
		MatchHasStarted = true;
		_timeMatchJoined = Time.time;

		Hashtable inMatch = new Hashtable();
		inMatch[IN_MATCH_PROPERTY] = true;
		PhotonNetwork.player.SetCustomProperties(inMatch);

		UserManager.LogBattleStarted();
		CheckAllPlayersConnected();
		if (OnMatchStarted != null)
		{
			OnMatchStarted();
		}
		StartCoroutine(HideLoadingPopup());
	}

	private IEnumerator HideLoadingPopup()
	{
		yield return new WaitForSeconds(LOADING_POPUP_SECONDS);
		UIMatchLoadingPopup.DestroyLoadingPopup();
	}

	private void EndMatch()
	{
		MatchHasEnded = true;
		Enums.TeamNumbers winner = CheckWinner();
		int localTeam = PhotonNetwork.player.TeamId();

		if (PhotonNetwork.isMasterClient)
		{
			// A finished room takes no more players.
			Hashtable ended = new Hashtable();
			ended[HAS_ENDED_PROPERTY] = true;
			PhotonNetwork.room.SetCustomProperties(ended);
			PhotonNetwork.room.IsOpen = false;
		}

		if (GameModeUIManager.IsInstantiated && GameModeUIManager.Instance.MatchEndPopup != null)
		{
			GameModeUIManager.Instance.MatchEndPopup.Show(winner, localTeam);
		}
		StartCoroutine(ReturnToLobby());

		if (OnMatchEnded != null)
		{
			OnMatchEnded(winner);
		}
		UserManager.LogBattleEnded();
		PlayerInfoManager.Instance.RecordMatchEnd((int)winner, localTeam, Time.time - _timeMatchJoined);
	}

	private IEnumerator ReturnToLobby()
	{
		yield return new WaitForSeconds(RETURN_TO_LOBBY_SECONDS);

		if (ScreenFaderController.IsInstantiated)
		{
			ScreenFaderController.Instance.FadeInOnSceneLoad = true;
			yield return ScreenFaderController.Instance.FadeOutRoutine(1f);
		}

		_leftGame = true;
		PhotonConnectionManager.Instance.LeftRoom += LoadLobbyOnLeftRoom;
		PhotonConnectionManager.Instance.LeaveRoom();
	}

	private void LoadLobbyOnLeftRoom()
	{
		PhotonConnectionManager.Instance.LeftRoom -= LoadLobbyOnLeftRoom;
		GameManager.Instance.LoadLobby(Enums.LobbySpawn.Starting);
	}

	#endregion

	#region Teams and Players

	/// <summary>
	/// Master client only: every player without a team joins the smallest team.
	/// </summary>
	private void AssignTeams()
	{
		foreach (PhotonPlayer player in PhotonNetwork.playerList)
		{
			if (player.TeamId() < 0)
			{
				AssignTeam(player);
			}
		}
	}

	private void AssignTeam(PhotonPlayer player)
	{
		int teamCount = Mathf.Max(1, TeamManager.Instance.NumberOfTeams);
		int[] playersPerTeam = new int[teamCount];
		foreach (PhotonPlayer other in PhotonNetwork.playerList)
		{
			int otherTeam = other.TeamId();
			if (other.ID != player.ID && otherTeam >= 0 && otherTeam < teamCount)
			{
				playersPerTeam[otherTeam]++;
			}
		}

		int smallest = 0;
		for (int i = 1; i < teamCount; i++)
		{
			if (playersPerTeam[i] < playersPerTeam[smallest])
			{
				smallest = i;
			}
		}

		Hashtable team = new Hashtable();
		team[PhotonPlayerExtensions.TEAM_PROPERTY] = smallest;
		player.SetCustomProperties(team);
	}

	private void HandlePlayerConnected(PhotonPlayer player)
	{
		if (PhotonNetwork.isMasterClient)
		{
			AssignTeam(player);
		}
		CheckAllPlayersConnected();
	}

	private void HandlePlayerDisconnected(PhotonPlayer player)
	{
		_playersInMatch.Remove(player.ID);
		CheckAllPlayersConnected();
	}

	public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
	{
		if (PhotonNetwork.isMasterClient)
		{
			AssignTeams();
		}
	}

	private void HandlePlayerSettingsChanged(PhotonPlayer player)
	{
		object inMatch = player.CustomProperties[IN_MATCH_PROPERTY];
		if (inMatch is bool && (bool)inMatch && _playersInMatch.Add(player.ID))
		{
			if (PlayerConnectedToMatch != null)
			{
				PlayerConnectedToMatch(player);
			}
			CheckAllPlayersConnected();
		}
	}

	private void CheckAllPlayersConnected()
	{
		if (AllPlayersAreConnectedToMatch || !MatchHasStarted)
		{
			return;
		}
		foreach (PhotonPlayer player in PhotonNetwork.playerList)
		{
			if (!_playersInMatch.Contains(player.ID))
			{
				return;
			}
		}

		AllPlayersAreConnectedToMatch = true;
		if (AllPlayersConnectedToMatch != null)
		{
			AllPlayersConnectedToMatch();
		}
	}

	/// <summary>
	/// A match's team and presence end with the room; the properties would otherwise follow the
	/// player into the next room.
	/// </summary>
	private void HandleLeftRoom()
	{
		_leftGame = true;
		ClearLocalMatchProperties();
	}

	private static void ClearLocalMatchProperties()
	{
		Hashtable cleared = new Hashtable();
		cleared[PhotonPlayerExtensions.TEAM_PROPERTY] = null;
		cleared[IN_MATCH_PROPERTY] = null;
		PhotonNetwork.player.SetCustomProperties(cleared);
	}

	#endregion
}
