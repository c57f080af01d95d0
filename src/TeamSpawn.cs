using Assets.Scripts.Common.Enums;
using UnityEngine;

/// <summary>
/// A spawn point for one team (or for any team when Neutral). A point is taken while a player is
/// within MinActionRange; enemies within MaxActionRange make it a worse choice.
/// </summary>
public class TeamSpawn : MonoBehaviour
{
    [SerializeField]
    private TeamColors _team = TeamColors.Neutral;

    [SerializeField]
    private float _minActionRange = 2f;

    [SerializeField]
    private float _maxActionRange = 20f;

    public TeamColors Team
    {
        get { return _team; }
    }

    public float MinActionRange
    {
        get { return _minActionRange; }
    }

    public float MaxActionRange
    {
        get { return _maxActionRange; }
    }
}
