/*
 * Keeps per-match statistics for each player in the current room, keyed by network nickname, along
 * with the local player's long-term stats profile. Record methods called during play look up or
 * lazily create a PlayerInfo through GetPlayerInfoByName, update its counters and raise
 * PlayerInfoUpdated. Kills also drive the kill-streak logic and the analytics events. The
 * singleton subscribes in its constructor to match start, statistics fetch and player disconnect,
 * and at each match start it hooks match end to close the local streak. RecordMatchEnd folds the
 * results into the local profile and sends the match report, and ClearKillHistory starts a fresh
 * match id and empties the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Snails;
using Analytics;
using Analytics.Schemas;
using UnityEngine;
using Enums;
using Utils;

/// <summary>
/// Contains info about a player, and provides a statistical summary of said player's last match
/// </summary>
public class PlayerInfoManager
{
	/// <summary>
	/// Payload for both kill-streak events. For killStreakUpdated, killer is the scorer and
	/// streakCount is the new streak. For killStreakEnded, killer is whoever ended the streak (an
	/// empty string when it lapsed or the match ended) and killed is the player who held the
	/// streak.
	/// </summary>
	public class KillStreakInfo
	{
		public string killer;
		public string killed;
		public int streakCount;

		public KillStreakInfo(string killer, string killed, int streakCount)
		{
			this.killer = killer;
			this.killed = killed;
			this.streakCount = streakCount;
		}
	}

	/// <summary>
	/// Seconds allowed between two kills by the same player, compared against Unity's Time.time,
	/// for the second kill to extend the streak.
	/// </summary>
	private const float KILL_STREAK_LIMIT = 60f;
	/// <summary>
	/// A streak that ends at this length or longer is stored as a kill streak, while a streak of
	/// exactly DOUBLE_KILL_SIZE is counted as a double kill instead.
	/// </summary>
	private const int MIN_KILL_STREAK_SIZE = 3;
	private const int DOUBLE_KILL_SIZE = 2;

	public event Action<KillStreakInfo> killStreakUpdated;
	public event Action<KillStreakInfo> killStreakEnded;

	#region PlayerInfo Events
	/// <summary>
	/// Private backing delegates behind explicit add/remove accessors, so outside code can
	/// subscribe but only the Raise methods below can invoke them.
	/// </summary>
	private event Action<PlayerInfo> _playerInfoAdded;
	private event Action<PlayerInfo> _playerInfoUpdated;
	private event Action<PlayerInfo> _playerInfoRemoved;

	public event Action<PlayerInfo> PlayerInfoAdded
	{
		add { _playerInfoAdded += value; }
		remove { _playerInfoAdded -= value; }
	}

	public event Action<PlayerInfo> PlayerInfoUpdated
	{
		add { _playerInfoUpdated += value; }
		remove { _playerInfoUpdated -= value; }
	}

	public event Action<PlayerInfo> PlayerInfoRemoved
	{
		add { _playerInfoRemoved += value; }
		remove { _playerInfoRemoved -= value; }
	}

	/// <summary>
	/// Each Raise method skips the call when nobody has subscribed.
	/// </summary>
	void RaisePlayerInfoAdded(PlayerInfo info)
	{
		if(_playerInfoAdded != null)
			_playerInfoAdded(info);
	}

	void RaisePlayerInfoUpdated(PlayerInfo info)
	{
		if(_playerInfoUpdated != null)
			_playerInfoUpdated(info);
	}

	void RaisePlayerInfoRemoved(PlayerInfo info)
	{
		if(_playerInfoRemoved != null)
			_playerInfoRemoved(info);
	}
	#endregion

	/// <summary>
	/// Per-match entries keyed by PhotonPlayer.NickName, emptied by ClearKillHistory and pruned one
	/// at a time on disconnect.
	/// </summary>
	private Dictionary<string, PlayerInfo> _playerInfos = new Dictionary<string, PlayerInfo>();
	/// <summary>
	/// The local player's kills per weapon class, filled by TryRecordWeaponKill; ClearKillHistory
	/// does not reset it.
	/// </summary>
	private Dictionary<WeaponClass, int> _killsByWeaponClass = new Dictionary<WeaponClass, int>();

	/// <summary>
	/// Private so that only the Instance getter creates the object. It registers itself as
	/// _instance and subscribes to match start, statistics fetch and player disconnect, so the
	/// table and the local profile follow those events.
	/// </summary>
	private PlayerInfoManager()
	{
		_instance = this;
		_localPlayerStatsProfile = new PlayerStatsProfile();
		GameManager.Instance.OnMatchStarted += SetupMatchEndEvent;
		UserStatisticsManager.FetchUsersStatisticsSucceeded += UpdateLocalUserStatistics;
		PhotonConnectionManager.Instance.PhotonPlayerDisconnected += OnPlayerDisconnect;
	}

	/// <summary>
	/// Clears the static reference only if it still points at this object, then unsubscribes,
	/// guarding the two manager singletons with IsInstantiated.
	/// </summary>
	~PlayerInfoManager()
	{
		if (_instance != null && _instance == this)
		{
			_instance = null;
		}
		if (GameManager.IsInstantiated) { GameManager.Instance.OnMatchStarted -= SetupMatchEndEvent; }
		UserStatisticsManager.FetchUsersStatisticsSucceeded -= UpdateLocalUserStatistics;
		if (PhotonConnectionManager.IsInstantiated) { PhotonConnectionManager.Instance.PhotonPlayerDisconnected -= OnPlayerDisconnect; }
	}

	/// <summary>
	/// Raises PlayerInfoRemoved while the entry is still in the table, then deletes it; a nickname
	/// with no entry is ignored.
	/// </summary>
	void OnPlayerDisconnect(PhotonPlayer player)
	{
		PlayerInfo info;
		if (_playerInfos.TryGetValue(player.NickName, out info))
		{
			RaisePlayerInfoRemoved(info);
			_playerInfos.Remove(player.NickName);
		}
	}

	/// <summary>
	/// Copies only the six recognised stats into the local profile. Other keys are ignored, and any
	/// field missing from the fetch keeps its current value.
	/// </summary>
	void UpdateLocalUserStatistics(Dictionary<UserStat, int> userStats)
	{
		foreach (KeyValuePair<UserStat, int> stat in userStats)
		{
			switch (stat.Key)
			{
				case UserStat.totalKills:
					_localPlayerStatsProfile.TotalKills = stat.Value;
					break;
				case UserStat.totalDeaths:
					_localPlayerStatsProfile.TotalDeaths = stat.Value;
					break;
				case UserStat.gamesWon:
					_localPlayerStatsProfile.GamesWon = stat.Value;
					break;
				case UserStat.gamesLost:
					_localPlayerStatsProfile.GamesLost = stat.Value;
					break;
				case UserStat.highestKillStreak:
					_localPlayerStatsProfile.HighestKillStreak = stat.Value;
					break;
				case UserStat.minutesPlayed:
					_localPlayerStatsProfile.MinutesPlayed = stat.Value;
					break;
			}
		}
	}

	/// <summary>
	/// Lazily creates the singleton on first access, which also runs the constructor's event
	/// subscriptions.
	/// </summary>
	public static PlayerInfoManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new PlayerInfoManager();
			return _instance;
		}
	}

	public PlayerStatsProfile LocalPlayerStats { get { return _localPlayerStatsProfile; } set { _localPlayerStatsProfile = value; } }
	/// <summary>
	/// The getter returns a new dictionary that shares the same PlayerInfo objects, so adding or
	/// removing keys does not touch the manager, but editing an info does. The setter merges: each
	/// incoming entry is passed to Update on the matching entry, looked up or created by name, and
	/// entries absent from the value are left alone.
	/// </summary>
	public Dictionary<string, PlayerInfo> PlayerInfos
	{
		get
		{
			return new Dictionary<string, PlayerInfo>(_playerInfos);
		}
		set
		{
			foreach (var info in value)
			{
				GetPlayerInfoByName(info.Key).Update(info.Value);
			}
		}
	}

	/// <summary>
	/// Builds a JSON object by hand. Each key is wrapped in quotes and paired with that player's
	/// ToJson output, and the pairs are joined by commas: two players p1 and p2 give
	/// {"p1":{...},"p2":{...}}, and an empty table gives {}.
	/// </summary>
	public string PlayerInfosJson
	{
		get
		{
			Dictionary<string, PlayerInfo> infos = PlayerInfos;
			List<string> infoJsonPairs = new List<string>();
			foreach (var pair in infos)
			{
				infoJsonPairs.Add(String.Format("\"{0}\":{1}", pair.Key, pair.Value.ToJson()));
			}
			return String.Format("{{{0}}}", String.Join(",", infoJsonPairs.ToArray()));
		}
	}

	public int WinStreak { get { return _winStreak; } }

	/// <summary>
	/// Snapshot of score per nickname. The setter overwrites scores through GetPlayerInfoByName,
	/// creating entries as needed, and raises no update events; NumberOfKills and NumberOfDeaths
	/// below follow the same pattern.
	/// </summary>
	public Dictionary<string, int> PlayerToScore
	{
		get
		{
			Dictionary<string, int> playerToScore = new Dictionary<string, int>();
			foreach (KeyValuePair<string, PlayerInfo> info in _playerInfos)
			{
				playerToScore.Add(info.Key, info.Value.score);
			}

			return playerToScore;
		}
		set
		{
			foreach (var entry in value)
			{
				var info = GetPlayerInfoByName(entry.Key);
				info.score = entry.Value;
			}
		}
	}

	public Dictionary<string, int> NumberOfKills
	{
		get
		{
			Dictionary<string, int> kills = new Dictionary<string, int>();
			foreach (KeyValuePair<string, PlayerInfo> info in _playerInfos)
			{
				kills.Add(info.Key, info.Value.kills);
			}

			return kills;
		}
		set
		{
			foreach (var kvp in value)
			{
				var info = GetPlayerInfoByName(kvp.Key);
				info.kills = kvp.Value;
			}
		}
	}

	public Dictionary<string, int> NumberOfDeaths
	{
		get
		{
			Dictionary<string, int> deaths = new Dictionary<string, int>();
			foreach (KeyValuePair<string, PlayerInfo> info in _playerInfos)
			{
				deaths.Add(info.Key, info.Value.deaths);
			}

			return deaths;
		}
		set
		{
			foreach (var kvp in value)
			{
				var info = GetPlayerInfoByName(kvp.Key);
				info.deaths = kvp.Value;
			}
		}
	}

	public void RecordPlayerLeftGame()
	{
	}

	/// <summary>
	/// Retrieves the highest scoring player on the given team.
	/// </summary>
	private PlayerInfo GetTeamMVP(int teamId)
	{
		var playingPlayers = _playerInfos.Values.Where(x => x.teamId == teamId);
		// OrderByDescending is stable, so among players tied on score the one enumerated first
		// from the dictionary wins; a team with no entries yields null.
		var orderPlayers = playingPlayers.OrderByDescending(x => x.score);
		return orderPlayers.FirstOrDefault();
	}

	public bool IsTeamMVP(string username, int teamId)
	{
		var bestPlayer = GetTeamMVP(teamId);
		// True only when a top scorer exists and has exactly this name, so a player tied with the
		// chosen MVP gets false.
		return bestPlayer != null && bestPlayer.playerName == username;
	}

	/// <summary>
	/// Records match end information and updates the local player's statistics
	/// </summary>
	/// <param name="winningTeam">The team that won the match</param>
	/// <param name="playerTeam">The team the local player was on</param>
	public void RecordMatchEnd(int winningTeam, int playerTeam, float timeInMatch)
	{
		bool playerWon = playerTeam == winningTeam;

		// A match whose winningTeam is ETeam.None counts as neither a win nor a loss in the local
		// profile.
		if (playerWon)
		{
			LocalPlayerStats.GamesWon++;
		}
		else if (winningTeam != (int)ETeam.None)
		{
			LocalPlayerStats.GamesLost++;
		}

		// Folds the local player's best streak from this match into the lifetime profile before
		// the report is built.
		RecordKillStreaks();

		// Touching every room member here creates entries for anyone not yet recorded, so
		// numPlayers and the ally and opponent counts below include them.
		foreach (PhotonPlayer player in PhotonNetwork.playerList)
		{
			GetPlayerInfoByName(player.NickName); // Hack to prevent players from leaving early and not being included in the report
		}

		var playerInfo = GetPlayerInfoByName(UserManager.CurrentUser.GamerTag);

		playerInfo.winningTeam = winningTeam;
		playerInfo.teamId = playerTeam;
		// Read after the loop above, so it counts every table entry, including any created there.
		playerInfo.numPlayers = _playerInfos.Count;
		playerInfo.timeInMatch = timeInMatch;

		playerInfo.isMVP = IsTeamMVP(UserManager.CurrentUser.GamerTag, playerTeam);

		//There should only be one match end report per match, but our matches don't end for some reason
		//Just send the report for each player, and the server will discard reports that it already has
		CloudCodeManager.RunCloudScript(CloudCodeFunctionNames.MatchEndReport, new GameDataRequest<string>(playerInfo.ToJson()));
		// The ally count includes the local player, because its teamId was just set to playerTeam;
		// opponents are the entries on any other team. The match time is truncated toward zero, so
		// 299.8 becomes 299.
		AnalyticsManager.RecordEvent(new MatchPlayedEvent(new MatchStats()
		{
			battleWon = playerTeam == winningTeam,
			damageDealt = playerInfo.damage,
			deaths = playerInfo.deaths,
			isPrivate = false,
			kills = playerInfo.kills,
			map = GameSettingsManager.Instance.LevelName,
			matchEndedReason = MatchEndedReason.match_completed,
			matchId = (string)PhotonNetwork.room.CustomProperties["Level"],
			matchTime = (int)timeInMatch,
			matchType = MatchType.team_death_match,
			numOpponents = _playerInfos.Where(pi => !(pi.Value.teamId == playerTeam)).Count(),
			shotsTaken = playerInfo.shots,
			numAllies = _playerInfos.Where(pi => pi.Value.teamId == playerTeam).Count(),
			weaponId = EquipmentManager.Weapon.GameItemId,
		}));
	}

	/// <summary>
	/// Only ever raises the lifetime HighestKillStreak and never lowers it.
	/// </summary>
	void RecordKillStreaks()
	{
		PlayerInfo localPlayer = GetPlayerInfoByName(UserManager.CurrentUser.GamerTag);

		if (_localPlayerStatsProfile.HighestKillStreak < localPlayer.highestKillStreak)
		{
			_localPlayerStatsProfile.HighestKillStreak = localPlayer.highestKillStreak;
		}
	}

	/// <summary>
	/// Stamped onto each PlayerInfo created afterwards; it stays null until ClearKillHistory first
	/// runs.
	/// </summary>
	private string _matchId;
	/// <summary>
	/// Starts a new match id and drops all entries without raising PlayerInfoRemoved, so
	/// subscribers must reset their own views.
	/// </summary>
	public void ClearKillHistory()
	{
		_matchId = Guid.NewGuid().ToString();
		_playerInfos.Clear();
	}

	public string GetPlayerInfoJsonByPhotonPlayer(PhotonPlayer player)
	{
		return GetPlayerInfoByPhotonPlayer(player).ToJson();
	}

	public string GetPlayerInfoJsonByName(string playerName)
	{
		return GetPlayerInfoByName(playerName).ToJson();
	}

	/// <summary>
	/// Lazily creates an entry on first lookup, taking the team and weapon from the player's
	/// network properties, and raises PlayerInfoAdded once per new entry. A null player returns
	/// null without touching the table.
	/// </summary>
	public PlayerInfo GetPlayerInfoByPhotonPlayer(PhotonPlayer player)
	{
		if (player == null)
			return null;

		var playerName = player.NickName;
		PlayerInfo info;
		if (!_playerInfos.TryGetValue(playerName, out info))
		{
			info = new PlayerInfo(player, _matchId);

			if (player != null)
			{
				info.teamId = player.TeamId();
				SnailLoadout loadout = player.GetLoadout();
				info.weapon = loadout.Weapon;
				info.weaponId = info.weapon.GameItemId;
			}

			_playerInfos.Add(playerName, info);
			RaisePlayerInfoAdded(info);
		}
		return info;
	}

	/// <summary>
	/// Retrieves the player's info from the local unordered dictionary, creates a new entry if one is not found
	/// </summary>
	/// <param name="playerName">The player's name.</param>
	/// <returns>Returns the player's info in the form of a PlayerInfo object</returns>
	public PlayerInfo GetPlayerInfoByName(string playerName)
	{
		// A name that is not in PhotonNetwork.playerList makes FirstOrDefault yield null, so this
		// returns null even if the table still holds an entry for that name.
		return GetPlayerInfoByPhotonPlayer(PhotonNetwork.playerList.FirstOrDefault(p => p.NickName == playerName));
	}

	/// <summary>
	/// Provides the player's score for the player's current match.
	/// </summary>
	/// <returns> The player's score</returns>
	public int Score()
	{
		// Uses the local player's network nickname.
		return Score(PhotonNetwork.player.NickName);
	}

	/// <summary>
	/// Provides the player's score for the given match.
	/// </summary>
	/// <returns> The player's score</returns>
	/// /// <param name="playerName">The player's name.</param>
	public int Score(string playerName)
	{
		return GetPlayerInfoByName(playerName).score;
	}

	/// <summary>
	/// Provides the player's damage for the given match.
	/// </summary>
	/// <returns> The player's score</returns>
	/// <param name="playerName">The player's name.</param>
	public int Damage(string playerName)
	{
		return GetPlayerInfoByName(playerName).damage;
	}

	/// <summary>
	/// Provides the player's shot accuracy for the give match.
	/// </summary>
	/// <returns> The player's shot accuracy.</returns>
	/// <param name="playerName">The player's name.</param>
	public float ShotAccuracy(string playerName)
	{
		PlayerInfo player = GetPlayerInfoByName(playerName);

		// Zero shots returns 0 instead of dividing; otherwise, for example, 3 hits over 12 shots
		// gives 0.25.
		if (player.shots == 0)
		{
			return 0;
		}

		return (float)player.hits / player.shots;
	}

	/// <summary>
	/// Provides the player's number of kills for the given match.
	/// </summary>
	/// <returns> The player's score</returns>
	/// <param name="playerName">The player's name.</param>
	public int Kills(string playerName)
	{
		return GetPlayerInfoByName(playerName).kills;
	}

	/// <summary>
	/// Provides the player's number of deaths for the given match.
	/// </summary>
	/// <returns> The player's score</returns>
	/// <param name="playerName">The player's name.</param>
	public int Deaths(string playerName)
	{
		return GetPlayerInfoByName(playerName).deaths;
	}

	public int KillsByWeaponClass(WeaponClass weaponClass)
	{
		// A weapon class with no recorded kill reads as 0.
		if (_killsByWeaponClass.ContainsKey(weaponClass))
		{
			return _killsByWeaponClass[weaponClass];
		}

		return 0;
	}

	/// <summary>
	/// Records the scoring data to the given player's score history
	/// </summary>
	/// <param name="scorer">The player object.</param>
	/// <param name="scoreAmount">The amount of points given to the player.</param>
	public void RecordScore(string scorer, int scoreAmount)
	{
		// Score, damage, shots and hits are additive counters: each call creates the entry if
		// needed, adds to it and raises PlayerInfoUpdated.
		var info = GetPlayerInfoByName(scorer);
		info.score += scoreAmount;
		RaisePlayerInfoUpdated(info);
	}

	public void RecordDamage(string damager, int damageAmount)
	{
		var info = GetPlayerInfoByName(damager);
		info.damage += damageAmount;
		RaisePlayerInfoUpdated(info);
	}

	public void RecordShot(string shooter, int shotsTaken)
	{

		PlayerInfo player = GetPlayerInfoByName(shooter);
		player.shots += shotsTaken;
		RaisePlayerInfoUpdated(player);
	}

	public void RecordHit(string shooter)
	{

		PlayerInfo player = GetPlayerInfoByName(shooter);
		player.hits += 1;
		RaisePlayerInfoUpdated(player);
	}

	/// <summary>
	/// Records the kill stats for the killer and the death stats for the the victim.
	/// </summary>
	/// <param name="killer">Player name string for the killer.</param>
	/// <param name="victim">Player name string for the victim.</param>
	/// <param name="info">The damage info of the killing blow.</param>
	public void RecordKill(string killer, string victim, DamageInfo info)
	{
		PlayerInfo killerInfo = GetPlayerInfoByName(killer);
		PlayerInfo victimInfo = GetPlayerInfoByName(victim);

		// make sure a kill to a player is recorded (only useful on the first time a killer kills a victim)
		if (!killerInfo.playerKillCount.ContainsKey(victim))
		{
			killerInfo.playerKillCount.Add(victim, 0);
		}
		killerInfo.playerKillCount[victim]++;

		// Deaths count every death, suicides included, while kills skip DamageType.BySuicide; a
		// self-kill also adds to playerKillCount under the killer's own name.
		victimInfo.deaths++;

		if (info.TypeOfDamage != DamageType.BySuicide)
		{
			killerInfo.kills++;
		}

		string localPlayer = UserManager.CurrentUser.GamerTag;
		// Lifetime totals change only for the local player. Kills need a different victim and
		// non-suicide damage, weapon-class kills need a different victim, and deaths count
		// whenever the local player is the victim.
		if (localPlayer == killer && victim != killer && info.TypeOfDamage != DamageType.BySuicide)
			_localPlayerStatsProfile.TotalKills++;
		if (localPlayer == killer && victim != killer)
			TryRecordWeaponKill(info);
		if (localPlayer == victim)
			_localPlayerStatsProfile.TotalDeaths++;

		// Runs before the update events so subscribers already see the new streak values.
		UpdateKillStreak(killer, victim);

		RaisePlayerInfoUpdated(killerInfo);
		RaisePlayerInfoUpdated(victimInfo);

		// A local self-kill records only the kill event, since the else branch is then skipped.
		if (killer == UserManager.CurrentUser.GamerTag)
		{
			AnalyticsManager.RecordEvent(new PlayerKillEvent(
				existingAnnouncerDefault: false,
				matchId: (string)PhotonNetwork.room.CustomProperties["Level"],
				matchType: MatchType.team_death_match,
				map: GameSettingsManager.Instance.LevelName,
				weaponId: killerInfo.weaponId,
				regularKilledWorldPosition: info.Position
				));
		}
		else if (victim == UserManager.CurrentUser.GamerTag)
		{
			AnalyticsManager.RecordEvent(new PlayerDeathEvent(
				existingAnnouncerDefault: false,
				hardcore: false,
				matchId: (string)PhotonNetwork.room.CustomProperties["Level"],
				matchType: MatchType.team_death_match,
				map: GameSettingsManager.Instance.LevelName,
				weaponId: killerInfo.weaponId,
				worldPosition: info.Position
				));
		}
	}

	private void TryRecordWeaponKill(DamageInfo info)
	{
		// Only weapon damage whose label resolves to a profile counts; other damage types and
		// unknown labels are ignored.
		if (info.TypeOfDamage == DamageType.ByWeapon)
		{
			WeaponProfile weaponProfile = ProfileManager.Instance.GetWeaponProfile(info.DamagingGameItemLabel);

			if (weaponProfile != null)
			{
				WeaponClass weaponClass = weaponProfile.Class;

				if (!_killsByWeaponClass.ContainsKey(weaponClass))
				{

					_killsByWeaponClass.Add(weaponClass, 0);
				}

				_killsByWeaponClass[weaponClass]++;
			}
		}
	}

	/// <summary>
	/// Records the flag capture stats for the player that captured the flag.
	/// </summary>
	/// <param name="captor">Player name string for the player that captured the flag.</param>
	public void RecordFlagCapture(string captor)
	{

		// Creates the entry if needed; unlike the additive Record methods, it raises no update
		// event.
		GetPlayerInfoByName(captor).flagCaptures += 1;

		if (captor == UserManager.CurrentUser.GamerTag)
		{
			_localPlayerStatsProfile.FlagCaptureTotal++;
		}
	}

	public void AddPlayerStatsProfile(PlayerStatsProfile profile)
	{

		// The profile's UserId is used as the nickname lookup key, so the profile attaches only
		// when it matches a room member's nickname.
		GetPlayerInfoByName(profile.UserId).profile = profile;
	}

	public void AddPlayerStatsProfile(PhotonPlayer photonPlayer)
	{
		// Does nothing unless the player carries a PlayerProfile custom property that holds a
		// Hashtable.
		if (photonPlayer != null && photonPlayer.CustomProperties != null && photonPlayer.CustomProperties.ContainsKey("PlayerProfile")) {
			Hashtable profileHash = photonPlayer.CustomProperties ["PlayerProfile"] as Hashtable;
			if (profileHash != null) {
				AddPlayerStatsProfile (new PlayerStatsProfile (profileHash));
			}
		}
	}

	public PlayerStatsProfile GetPlayerStatsProfile(string userIdOrDisplayName)
	{
		return GetPlayerInfoByName(userIdOrDisplayName).profile;
	}

	public List<string> GetPlayerStatsProfileIds()
	{
		// Returns a copy of the nicknames currently in the table.
		return new List<string>(_playerInfos.Keys);
	}

	public int GetHighestKillStreak(string gamerTag)
	{
		return GetPlayerInfoByName(gamerTag).highestKillStreak;
	}

	public int GetNumberOfKillStreaks(string gamerTag)
	{
		return GetPlayerInfoByName(gamerTag).killStreakCount;
	}

	public int GetNumberOfDoubleKills(string gamerTag)
	{
		return GetPlayerInfoByName(gamerTag).doubleKills;
	}

	public int GetCurrentKillStreak(string gamerTag)
	{
		return GetPlayerInfoByName(gamerTag).killStreak;
	}

	public string GetDeathMatchMostValuablePlayer()
	{
		// Because the best margin starts at 0 and the comparison is strict, only a positive
		// kills-minus-deaths can win, and the first player met keeps a tie. For example, 5-2 and
		// 4-1 both give 3, so whichever is enumerated first is returned; if nobody is positive,
		// the result is an empty string.
		string mostValuablePlayer = string.Empty;
		var mostKillsMinusDeaths = 0;

		foreach (KeyValuePair<string, PlayerInfo> info in _playerInfos)
		{
			var player = info.Key;
			var stats = info.Value;
			var killsMinusDeaths = stats.kills - stats.deaths;

			if (mostKillsMinusDeaths < killsMinusDeaths)
			{
				mostValuablePlayer = player;
				mostKillsMinusDeaths = killsMinusDeaths;
			}
		}

		return mostValuablePlayer;
	}

	public string GetCaptureTheFlagMostValuablePlayer()
	{
		// Same pattern: at least one capture is needed, ties keep the first player met, and no
		// captures at all returns an empty string.
		string mostValuablePlayer = string.Empty;
		var mostFlagsCaptured = 0;

		foreach (KeyValuePair<string, PlayerInfo> info in _playerInfos)
		{
			var player = info.Key;
			var stats = info.Value;
			var flagsCaptured = stats.flagCaptures;
			if (mostFlagsCaptured < flagsCaptured)
			{
				mostValuablePlayer = player;
				mostFlagsCaptured = flagsCaptured;
			}
		}

		return mostValuablePlayer;
	}

	public int GetNumberOfFlagsCaptured(string player)
	{
		return GetPlayerInfoByName(player).flagCaptures;
	}

	public Dictionary<string, int> GetKillerHistory(string killer)
	{
		// Returns the entry's own dictionary, not a copy, so changes made by the caller alter the
		// stored history.
		return GetPlayerInfoByName(killer).playerKillCount;
	}

	private void UpdateKillStreak(string killer, string victim)
	{
		// You can always end your own killstreak but you can't end another players killstreak
		EndKillStreak(victim, killer);

		// The victim's streak is closed first, with the killer named as the one who ended it. For
		// a self-kill this resets the killer's own streak to 0, so the code below restarts it at 1
		// either way.
		PlayerInfo killerInfo = GetPlayerInfoByName(killer);
		// Example: kills at 10, 40 and 100 seconds give a streak of 2 at 40. At 100 the check 100
		// < 40 + 60 fails, so the streak of 2 is closed as a double kill and restarts at 1.
		if (Time.time < killerInfo.lastKillTime + KILL_STREAK_LIMIT)
		{
			killerInfo.killStreak += 1;

			if (killerInfo.highestKillStreak < killerInfo.killStreak)
				killerInfo.highestKillStreak = killerInfo.killStreak;
		}
		else
		{
			EndKillStreak(killer);
			killerInfo.killStreak = 1;
		}

		// Keeps the lifetime best current during play, not only at match end.
		if (killer == UserManager.CurrentUser.GamerTag && _localPlayerStatsProfile.HighestKillStreak < killerInfo.killStreak)
			_localPlayerStatsProfile.HighestKillStreak = killerInfo.killStreak;

		// Stamped after the comparison so that the window always measures from the previous kill.
		killerInfo.lastKillTime = Time.time;

		if (killStreakUpdated != null)
		{
			killStreakUpdated(new KillStreakInfo(killer, victim, killerInfo.killStreak));
		}
	}

	/// <summary>
	/// Classifies the streak being closed: exactly 2 adds a double kill, 3 or more is stored,
	/// counted and announced through killStreakEnded, and 0 or 1 is dropped. The streak is reset to
	/// 0 in every case.
	/// </summary>
	private void EndKillStreak(string gamerTag, string killedBy = "")
	{
		PlayerInfo info = GetPlayerInfoByName(gamerTag);
		if (info.killStreak == DOUBLE_KILL_SIZE)
		{
			info.doubleKills++;
		}
		else if (info.killStreak >= MIN_KILL_STREAK_SIZE)
		{
			info.killStreaks.Add(info.killStreak);
			info.killStreakCount++;

			if (killStreakEnded != null)
			{
				killStreakEnded(new KillStreakInfo(killedBy, gamerTag, info.killStreak));
			}
		}

		info.killStreak = 0;
	}

	/// <summary>
	/// Called on every match start. The handler below removes itself after it runs, so
	/// subscriptions do not build up across matches that end.
	/// </summary>
	private void SetupMatchEndEvent()
	{
		if (this != null)
			GameManager.Instance.OnMatchEnded += EndKillStreakOnMatchEnd;
	}

	/// <summary>
	/// Closes only the local player's streak, found by network player name, so a streak still
	/// running at match end is counted.
	/// </summary>
	private void EndKillStreakOnMatchEnd(TeamNumbers winningTeam)
	{
		if (this != null)
		{
			EndKillStreak(PhotonNetwork.playerName);
			GameManager.Instance.OnMatchEnded -= EndKillStreakOnMatchEnd;
		}
	}

	private PlayerStatsProfile _localPlayerStatsProfile;
	/// <summary>
	/// Set only through SetWinStreak; this class never computes it.
	/// </summary>
	private int _winStreak;

	public void SetWinStreak(int streak)
	{
		_winStreak = streak;
	}

	private void HandleLogout()
	{
		// Replaces the local profile with a fresh empty one.
		if (this != null)
			_localPlayerStatsProfile = new PlayerStatsProfile();
	}

	#region Custom Settings
	/// <summary>
	/// Overwrites the score rather than adding to it, and raises PlayerInfoUpdated only when the
	/// value actually changed.
	/// </summary>
	public void UpdateScore(string playerName, int score)
	{
		PlayerInfo info = GetPlayerInfoByName(playerName);
		int currentScore = info.score;

		info.score = score;

		if (info.score != currentScore)
		{
			RaisePlayerInfoUpdated(info);
		}
	}
	#endregion

	private static PlayerInfoManager _instance;
}
