using Assets.Scripts.Common.Enums;
using ExitGames.Client.Photon;

/// <summary>
/// Match data kept in a Photon player's custom properties: the team ("Team", an int set by the
/// master client when the player joins a match room) and the loadout ("CurrentLoadout", JSON).
/// </summary>
public static class PhotonPlayerExtensions
{
    public const string TEAM_PROPERTY = "Team";
    public const string LOADOUT_PROPERTY = "CurrentLoadout";

    /// <summary>
    /// Team id, or -1 while the player has no team.
    /// </summary>
    public static int TeamId(this PhotonPlayer player)
    {
        object team;
        if (player != null && player.CustomProperties != null && player.CustomProperties.TryGetValue(TEAM_PROPERTY, out team) && team is int)
        {
            return (int)team;
        }
        return -1;
    }

    /// <summary>
    /// Team id i has the i-th TeamColors value (0 Red, 1 Blue); a player without a team is
    /// Neutral.
    /// </summary>
    public static TeamColors TeamColor(this PhotonPlayer player)
    {
        int teamId = player.TeamId();
        if (teamId < 0 || !System.Enum.IsDefined(typeof(TeamColors), teamId))
        {
            return TeamColors.Neutral;
        }
        return (TeamColors)teamId;
    }

    /// <summary>
    /// The loadout the player published; the default loadout when none was published.
    /// </summary>
    public static SnailLoadout GetLoadout(this PhotonPlayer player)
    {
        string json = player == null || player.CustomProperties == null ? null : player.CustomProperties[LOADOUT_PROPERTY] as string;
        if (string.IsNullOrEmpty(json))
        {
            return new SnailLoadout();
        }
        return SnailLoadout.LoadoutFromProperties(json);
    }
}
