/*
 * Drives the matchmaking screen. It shows a searching view until Photon reports a joined room,
 * then shows the room's name, player count and map, and counts down to a match start time stored
 * on the room. PhotonConnectionManager events are subscribed in Awake and removed in OnDestroy.
 * Joining a room or a player connecting may start the game. Leaving a room resets the view to
 * searching.
 */
using System;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

using ExitGames.Client.Photon;

using Snails;
using System.Collections;

public class UIMatchmakingController : MonoBehaviour
{
	private const int DEFAULT_PLAYER_COUNT_TO_START = 8;
	/// <summary>
	/// Matches a GUID written in upper-case hex; DisplayRoomInfo applies it case-insensitively.
	/// </summary>
	private const string GUID_REGEX_PATTERN = "[A-F0-9]{8}(?:-[A-F0-9]{4}){3}-[A-F0-9]{12}";

	[SerializeField]
	private GameObject _searchingDisplay;

	[SerializeField]
	private GameObject _matchFoundDisplay;
	[SerializeField]
	private TextMeshProUGUI _roomNameText;
	[SerializeField]
	private TextMeshProUGUI _playerCount;
	[SerializeField]
	private GameObject _countdownDisplay;
	[SerializeField]
	private TextMeshProUGUI _countdownTimerText;
	[SerializeField]
	private TextMeshProUGUI _mapName;
	[SerializeField]
	private Image _mapBackground;

	private int _playerCountToStart;

	private bool _pHasBeenPressed;

	[SerializeField] 
	private float _emptyRoomTimeoutLength = 60;
	private Coroutine _emptyMatchTimeoutRoutine;

	private void Awake()
	{
		// A configured value of 0 falls back to 8 players.
		_playerCountToStart = ConfigDataManager.GetConfigDataInt(Enums.ConfigDataKeys.minimumStartingPlayers);
		if(_playerCountToStart == 0) {
			_playerCountToStart = DEFAULT_PLAYER_COUNT_TO_START;
		}

		PhotonConnectionManager.Instance.JoinedRoom += JoinedRoom;
		PhotonConnectionManager.Instance.LeftRoom += ClearRoomInfo;
		PhotonConnectionManager.Instance.PhotonPlayerConnected += PhotonPlayerConnected;
		PhotonConnectionManager.Instance.PhotonPlayerDisconnected += PhotonPlayerDisconnected;

		// Starts in the searching state with all room text blank.
		ClearRoomInfo();
	}

	private void JoinedRoom(Room roomJoined)
	{
		_pHasBeenPressed = false;
		DisplayRoomInfo();
		TryStartGame();
	}

	/// <summary>
	/// For a room named "Lobby" followed by a GUID, only "Lobby" and any separator left beside it
	/// is shown. The view then switches from searching to match found.
	/// </summary>
	private void DisplayRoomInfo()
	{
		// strip guid from room name for display
		_roomNameText.text = Regex.Replace(PhotonNetwork.room.Name, GUID_REGEX_PATTERN, string.Empty, RegexOptions.IgnoreCase);

		UpdatePlayerCount();

		ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.CustomProperties;
		if(roomProperties.ContainsKey("Level"))
		{
			string envName = (string)roomProperties["Level"];
			_mapBackground.sprite = SkyVuResources.Instance.Load<Sprite>(envName);
			_mapName.text = Constants.SceneNames.GetSceneFriendlyName(envName);
		}

		_searchingDisplay.SetActive(false);
		_matchFoundDisplay.SetActive(true);
	}

	private void PhotonPlayerConnected(PhotonPlayer player)
	{
		// The start check runs before the count label is refreshed; both read live room state.
		TryStartGame();
		UpdatePlayerCount();
	}

	private void PhotonPlayerDisconnected(PhotonPlayer player)
	{
		UpdatePlayerCount();
	}

	private void UpdatePlayerCount()
	{
		// Shows current players against the start threshold, for example "5 / 8".
		_playerCount.text = PhotonNetwork.playerList.Length + " / " + _playerCountToStart;
	}

	private void TryStartGame()
	{
		// All three conditions must hold. Only the master client starts the game, only at or above
		// the threshold, and not once the room's Started flag is true.
		if (PhotonNetwork.isMasterClient && PhotonNetwork.room.PlayerCount >= _playerCountToStart && !(bool)PhotonNetwork.room.CustomProperties["Started"])
		{
			GameManager.Instance.StartGame();
		}
	}

	private void EmptyMatchTimeout()
	{
		Debug.LogFormat("Room state changed: Players: {0}, empty match timeout routine running? {1}", PhotonNetwork.room.PlayerCount, _emptyMatchTimeoutRoutine == null ? "no" : "yes");

		if (PhotonNetwork.room.PlayerCount > 1)
		{
			if (_emptyMatchTimeoutRoutine != null)
			{
				StopCoroutine(_emptyMatchTimeoutRoutine);
				_emptyMatchTimeoutRoutine = null;
			}
		}
		else
		{
			if (_emptyMatchTimeoutRoutine == null)
			{
				_emptyMatchTimeoutRoutine = StartCoroutine(EmptyMatchTimeoutRoutine());
			}
		}
	}

	private IEnumerator EmptyMatchTimeoutRoutine()
	{
		yield return new WaitForSeconds(_emptyRoomTimeoutLength);
		MatchMakingManager.RestartMatchmaking();
		ClearRoomInfo();
	}

	private void ClearRoomInfo()
	{
		_roomNameText.text = string.Empty;
		_playerCount.text = string.Empty;
		_countdownTimerText.text = string.Empty;
		_countdownDisplay.SetActive(false);
		_matchFoundDisplay.SetActive(false);
		_searchingDisplay.SetActive(true);
	}

	private void Update()
	{
		// Polled every frame, so the countdown appears as soon as any client sets MatchStartTime
		// on the room.
		if (PhotonNetwork.room != null && PhotonNetwork.room.CustomProperties.ContainsKey("MatchStartTime"))
		{
			double matchStartTime = (double)PhotonNetwork.room.CustomProperties["MatchStartTime"];
			UpdateCountDownTimer(matchStartTime);
		}
	}

	private void UpdateCountDownTimer(double matchStartTime)
	{
		// Both values are Photon network time, so every client hides the countdown once the start
		// time has passed.
		if (matchStartTime < PhotonNetwork.time)
		{
			_countdownTimerText.text = string.Empty;
			_countdownDisplay.SetActive(false);
		}
		else
		{
			_countdownDisplay.SetActive(true);
			// The cast truncates, so 4.7 seconds left shows as 4.
			int remainingTime = (int)(matchStartTime - PhotonNetwork.time);
			_countdownTimerText.text = remainingTime.ToString();
		}
	}

	private void OnDestroy()
	{
		// The connection manager may already be gone during teardown, and unsubscribing is skipped
		// then.
		if (PhotonConnectionManager.Instance != null)
		{
			PhotonConnectionManager.Instance.JoinedRoom -= JoinedRoom;
			PhotonConnectionManager.Instance.LeftRoom -= ClearRoomInfo;
			PhotonConnectionManager.Instance.PhotonPlayerConnected -= PhotonPlayerConnected;
			PhotonConnectionManager.Instance.PhotonPlayerDisconnected -= PhotonPlayerDisconnected;	
		}
	}
}
