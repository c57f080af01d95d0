/*
 * Carries the two team scores and a name-to-PlayerInfo map as JSON. JsonUtility cannot serialize
 * dictionaries, so the constructor flattens the map into a list of name and info pairs, and the
 * playerInfos property rebuilds a new dictionary from that list on each read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Used to send map from string key to PlayerInfo as a json string.
/// </summary>
[Serializable]
public class PlayerInfoDataPacket
{
    public int blueTeamScore;
    public int redTeamScore;
    public List<PlayerInfoData> playerInfoDatas;

    public PlayerInfoDataPacket(int blueTeamScore, int redTeamScore, Dictionary<string, PlayerInfo> playerInfos)
    {
        this.blueTeamScore = blueTeamScore;
        this.redTeamScore = redTeamScore;

        playerInfoDatas = new List<PlayerInfoData>();
        foreach (KeyValuePair<string, PlayerInfo> entry in playerInfos)
        {
            // Key and value are stored by reference; later changes to the source PlayerInfo
            // objects show up in this packet.
            playerInfoDatas.Add(new PlayerInfoData { playerName = entry.Key, playerInfo = entry.Value });
        }
    }

    public static PlayerInfoDataPacket FromJson(string json)
    {
        return JsonUtility.FromJson<PlayerInfoDataPacket>(json);
    }

    /// <summary>
    /// Being a property, it is skipped by JsonUtility; only playerInfoDatas and the scores go into
    /// the JSON.
    /// </summary>
    public Dictionary<string, PlayerInfo> playerInfos
    {
        get 
        {
            var playerInfoDictionary = new Dictionary<string, PlayerInfo>();
            // A missing list yields an empty dictionary rather than null.
            if (playerInfoDatas != null)
            {
                foreach (var playerInfoData in playerInfoDatas)
                {
                    // Add throws ArgumentException if two entries share a playerName.
                    playerInfoDictionary.Add(playerInfoData.playerName, playerInfoData.playerInfo);
                }
            }
            return playerInfoDictionary;
        }
    }

    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}

/// <summary>
/// Serializable name and info pair used as one element of the packet's list.
/// </summary>
[Serializable]
public class PlayerInfoData
{
    public string playerName;
    public PlayerInfo playerInfo;
}
