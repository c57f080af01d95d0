using UnityEngine;

/// <summary>
/// A player in the room, as the registry in IdManager hands it out.
/// </summary>
public interface IPlayer
{
    Transform transform { get; }
    Color CurrentTeamColor { get; }
    Health health { get; }
}
