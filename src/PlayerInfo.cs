using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Any info we need to track about the player for the duration of a game should go here. This class
/// adheres to the JSON specification so that it can be sent as JSON in RPCs. 
/// </summary>
[Serializable]
public class PlayerInfo
{
    /// <summary>
    /// This is the in game player name (NOT USERNAME). It is set upon joining a new match.
    /// </summary>
    public string playerName;
    /// <summary>
    /// This is the unique ID for the match that the player is in. If this changes, it should be 
    /// reset all stats to 0.
    /// </summary>
    public string matchId;
    /// <summary>
    /// How long the player has been in this match.
    /// </summary>
    public float timeInMatch;
    /// <summary>
    /// This is the weapon id of the weapon that the player is currently using.
    /// </summary>
    public string weaponId;
    /// <summary>
    /// The score for the player. It is calculated based on numKills, streaks, captures, etc.
    /// </summary>
    public int score;

    /// <summary>
    /// The amount of damage player did this match.
    /// </summary>
    public int damage;

    /// <summary>
    /// Number of shots taken this match.
    /// </summary>
    public int shots;

    /// <summary>
    /// Number of hits for suck shots.
    /// </summary>
    public int hits;

    /// <summary>
    /// Number of kills since spawning.
    /// </summary>
    public int kills;
    /// <summary>
    /// The number of times the player has died this match.
    /// </summary>
    public int deaths;
    /// <summary>
    /// Character profile name.
    /// </summary>
    public PlayerStatsProfile profile;
    /// <summary>
    /// The number of kills this player has gotten since last being respawned.
    /// </summary>
    public int killStreakCount;
    /// <summary>
    /// The number of kills in the kill streak (double kill, etc.) since last being respawned.
    /// </summary>
    public int doubleKills;
    /// <summary>
    /// The highest kill streak this player has earned since the match started.
    /// </summary>
    public int highestKillStreak;
    /// <summary>
    /// Stores the last time this player got a kill. This is used in calulcating kill streaks.
    /// </summary>
    public float lastKillTime;
    /// <summary>
    /// Stores the most current kill streak for "doubles" since the last reset.
    /// </summary>
    public int killStreak;
    /// <summary>
    /// Number of flag captures this match.
    /// </summary>
    public int flagCaptures;

    /// <summary>
    /// Keep a list of kill streaks in this game for stat purposes.
    /// </summary>
    public List<int> killStreaks = new List<int>();
    /// <summary>
    /// Keep track of how many kill streaks this player got.
    /// </summary>
    public int numKillStreaks;
    /// <summary>
    /// This corresponds to the TeamType enum. This tells you which team is this info class associated with.
    /// </summary>
    public int teamId;
    /// <summary>
    /// This corresponds to the WeaponProfile objects. It is set from weaponId when updating.
    /// </summary>
    public WeaponProfile weapon { get; set; }
    /// <summary>
    /// A dictionary that will hold kills
    /// </summary>
    public Dictionary<string, int> playerKillCount = new Dictionary<string, int>();
    /// <summary>
    ///  Keeps track of the team that's currently winning in a FFA match.
    /// </summary>
    public int winningTeam;
    /// <summary>
    /// Keeps track of the number of players in a match. This is updated on a destroy call so the UI is always updated.
    /// </summary>
    public int numPlayers;
    /// <summary>
    /// A list of playerIds who this player has killed, used to fully fill out the kill dictionary.
    /// </summary>
    public List<string> playersKilled;
    /// <summary>
    /// Matches with playersKilled to fully fill out the kill dictionary.
    /// </summary>
    public List<int> playersKilledNum;

    public bool isMVP;

    /// <summary>
    /// Only the name and match id are set here; every statistic starts at its default.
    /// </summary>
    public PlayerInfo(PhotonPlayer player, string matchId)
    {
        this.playerName = player.NickName;
        this.matchId = matchId;
    }

    /// <summary>
    /// Rebuilds playerKillCount from the two parallel lists, since the kill dictionary itself never
    /// appears in the JSON.
    /// </summary>
    public static PlayerInfo FromJson(string json)
    {
        PlayerInfo info = JsonUtility.FromJson<PlayerInfo>(json);
        // The lists are paired by index, so playersKilledNum needs at least as many entries as
        // playersKilled. A repeated name makes Add throw.
        for (int i = 0, size = info.playersKilled.Count; i < size; i++)
        {
            info.playerKillCount.Add(info.playersKilled[i], info.playersKilledNum[i]);
        }
        return info;
    }

    /// <summary>
    /// JsonUtility does not serialize Dictionary fields or properties. Kill counts are therefore
    /// copied into two parallel lists first. Both lists are replaced on every call, so stale
    /// entries never carry over.
    /// </summary>
    public string ToJson()
    {
        // Fill out the two lists in the playerInfo instance that will be used by the serializer.
        playersKilled = new List<string>();
        playersKilledNum = new List<int>();
        foreach (KeyValuePair<string, int> pair in playerKillCount)
        {
            playersKilled.Add(pair.Key);
            playersKilledNum.Add(pair.Value);
        }
        
        return JsonUtility.ToJson(this);
    }

    /// <summary>
    /// Score, damage and shots are added to the current totals, while hits, kills, team, weapon and
    /// match are overwritten. For example, score 10 plus an incoming score of 5 gives 15, but kills
    /// 3 with incoming 4 gives 4. Deaths, streaks and the kill dictionary are left unchanged.
    /// </summary>
    public void Update(PlayerInfo newInfo)
    {
        this.weaponId = newInfo.weaponId;
        // This must run after weaponId is assigned, because the profile is looked up from the new
        // id.
        this.weapon = ProfileManager.Instance.GetWeaponProfile(this.weaponId);

        this.matchId = newInfo.matchId;        
        this.timeInMatch = newInfo.timeInMatch;
        this.score += newInfo.score;
        this.damage += newInfo.damage;
        this.shots += newInfo.shots;
        this.hits = newInfo.hits;
        this.kills = newInfo.kills;
        this.teamId = newInfo.teamId;
    }

    /// <summary>
    /// Parses through FromJson, so the kill dictionary of the parsed copy is rebuilt before the
    /// merge.
    /// </summary>
    public void Update(string json)
    {
        PlayerInfo info = PlayerInfo.FromJson(json);
        Update(info);
    }
}
