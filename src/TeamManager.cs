/*
 * Keeps the match's teams and a map from network player ID to team ID, and raises TeamsUpdated
 * after a player's team is set or a removal is handled. Init must run first. It builds
 * NumberOfTeams Team objects with IDs 0 to n-1, colours them from the TeamColors enum, and
 * subscribes to PhotonConnectionManager's player-settings and disconnect events. A settings change
 * that carries a "Team" custom property reaches SetPlayerTeam through PhotonPlayerChanged, and a
 * disconnect reaches RemovePlayerFromTeam.
 */
using System.Collections.Generic;
using TeamColors = Assets.Scripts.Common.Enums.TeamColors;
using UnityEngine;
using Utils;

public class TeamManager : SelfInstantiatingSingleton<TeamManager>
{
    /// <summary>
    /// Separate backing event so this class can invoke it; TeamsUpdated only forwards add and
    /// remove.
    /// </summary>
    protected event System.Action _teamsUpdated;
    public event System.Action TeamsUpdated
    { 
        add { _teamsUpdated += value; }
        remove { _teamsUpdated -= value; }
    }
    
    /// <summary>
    /// Must be set before Init and must not exceed the number of TeamColors names, because Init
    /// indexes names[i] for each team.
    /// </summary>
    public int NumberOfTeams { get; set; }
    protected Dictionary<int, Team> _teams;
    public Dictionary<int, Team> Teams
    {
        get
        {
            return _teams;
        }
    }

    protected Dictionary<int, int> _playerIdToTeamId;
    public Dictionary<int, int> PlayerToTeamId
    {
        get
        {
            // Returns a copy, so edits to the returned dictionary never change team membership.
            return new Dictionary<int, int>(_playerIdToTeamId);
        }
    }

    public void Init()
    {
        // GetNames orders names by enum value, so team i takes the colour of the i-th value.
        string[] names = System.Enum.GetNames(typeof(TeamColors));
        _teams = new Dictionary<int, Team>(NumberOfTeams);
        _playerIdToTeamId = new Dictionary<int, int>();

        for (int i = 0; i < NumberOfTeams; ++i)
        {
            Team newTeam = new Team();
            newTeam.TeamId = i;
            newTeam.TeamColor = GetColor((TeamColors)System.Enum.Parse(typeof(TeamColors), names[i]));
            _teams.Add(i, newTeam);
        }

        // Removing the handlers before adding them keeps a repeated Init from attaching them
        // twice; a repeated Init still rebuilds both dictionaries, dropping existing memberships.
        PhotonConnectionManager.Instance.PhotonPlayerSettingsChanged -= PhotonPlayerChanged;
        PhotonConnectionManager.Instance.PhotonPlayerDisconnected -= RemovePlayerFromTeam;

        PhotonConnectionManager.Instance.PhotonPlayerSettingsChanged += PhotonPlayerChanged;
        PhotonConnectionManager.Instance.PhotonPlayerDisconnected += RemovePlayerFromTeam;
    }

    public Team GetPlayerTeam(int networkPlayerId)
    {
        if(_playerIdToTeamId.ContainsKey(networkPlayerId))
        {
            return _teams[_playerIdToTeamId[networkPlayerId]];
        }
        else
        {
            return null;
        }
    }

    public Team GetTeam(int teamId)
    {
        if (_teams.ContainsKey(teamId))
        {
            return _teams[teamId];
        }

        return null;
    }

    /// <summary>
    /// teamId must be a key created by Init, otherwise indexing _teams throws.
    /// </summary>
    public void SetPlayerTeam(PhotonPlayer player, int teamId)
    {
        if (_playerIdToTeamId.ContainsKey(player.ID))
        {
            // Passes false when moving a player between teams, whereas a disconnect passes true.
            GetPlayerTeam(player.ID).RemovePlayer(player, false);
            _playerIdToTeamId[player.ID] = teamId;
        }
        else
        {
            _playerIdToTeamId.Add(player.ID, teamId);
        }

        _teams[teamId].AddPlayer(player);

        // Fires even when the player is re-added to the same team.
        if (_teamsUpdated != null)
        {
            _teamsUpdated();
        }
    }

    /// <summary>
    /// Unknown players are skipped, but TeamsUpdated still fires.
    /// </summary>
    public void RemovePlayerFromTeam(PhotonPlayer player)
    {
        if (_playerIdToTeamId.ContainsKey(player.ID))
        {
            int teamID = _playerIdToTeamId[player.ID];
            _teams[teamID].RemovePlayer(player, true);

            _playerIdToTeamId.Remove(player.ID);
        }

        if (_teamsUpdated != null)
        {
            _teamsUpdated();
        }
    }

    public bool IsOnSameTeam(PhotonView view1, PhotonView view2)
    {
        return IsOnSameTeam(view1.owner, view2.owner);
    }

    /// <summary>
    /// Compares each player's TeamId() value, not the _playerIdToTeamId map, and returns false if
    /// either player is null.
    /// </summary>
    public bool IsOnSameTeam(PhotonPlayer player1, PhotonPlayer player2)
    {
        if(player1 == null || player2 == null)
        {
            return false;
        }

        return (player1.TeamId() == player2.TeamId());
    }

    private void PhotonPlayerChanged(PhotonPlayer player)
    {
        if (player.CustomProperties.ContainsKey("Team"))
        {
            int teamId = (int)player.CustomProperties["Team"];
            // Moves the player only if they have no team yet or the property names a different
            // team; e.g. a player on team 0 with Team=1 is moved, and with Team=0 nothing happens.
            if (GetPlayerTeam(player.ID) == null || (GetPlayerTeam(player.ID) != null && GetPlayerTeam(player.ID) != GetTeam(teamId)))
            {
                SetPlayerTeam(player, teamId);
            }
        }
    }

    /// <summary>
    /// Any colour other than Red or Blue maps to black.
    /// </summary>
    private Color GetColor(TeamColors colorEnum)
    {
        switch (colorEnum)
        {
            case TeamColors.Red:
                return Color.red;
            case TeamColors.Blue:
                return Color.blue;
            default:
                return Color.black;
        }
    }
}
