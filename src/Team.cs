using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One team of a match: its players and its running score, kills and deaths. Scores stay with the
/// team when a player leaves or switches.
/// </summary>
public class Team
{
    private readonly List<PhotonPlayer> _teammates = new List<PhotonPlayer>();

    public int TeamId { get; set; }
    public Color TeamColor { get; set; }
    public int Score { get; set; }
    public int Kills { get; set; }
    public int Deaths { get; set; }

    /// <summary>
    /// A copy, so the team can change while a caller walks it.
    /// </summary>
    public IList<PhotonPlayer> Teammates
    {
        get { return new List<PhotonPlayer>(_teammates); }
    }

    public int PlayerCount
    {
        get { return _teammates.Count; }
    }

    /// <summary>
    /// Adding a player who is already on the team changes nothing.
    /// </summary>
    public void AddPlayer(PhotonPlayer player)
    {
        if (!_teammates.Contains(player))
        {
            _teammates.Add(player);
        }
    }

    /// <param name="playerLeftGame">True when the player left the room, false when switching team.</param>
    public void RemovePlayer(PhotonPlayer player, bool playerLeftGame)
    {
        if (_teammates.Remove(player))
        {
            Debug.LogFormat("Team {0}: {1} {2}", TeamId, player.NickName, playerLeftGame ? "left the game" : "switched team");
        }
    }
}
