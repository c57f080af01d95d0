using UnityEngine;

/// <summary>
/// One hit on a player: who dealt it to whom, how much, with what, and whether it killed.
/// </summary>
public class DamageInfo
{
    public PhotonPlayer Attacker { get; set; }
    public PhotonPlayer Victim { get; set; }
    public float DamageAmount { get; set; }
    public bool IsKillingBlow { get; set; }
    public Enums.DamageType TypeOfDamage { get; set; }

    /// <summary>
    /// Where the victim was hit, in world space.
    /// </summary>
    public Vector3 Position { get; set; }

    /// <summary>
    /// Game item id of the weapon that dealt the damage.
    /// </summary>
    public string DamagingGameItemLabel { get; set; }
}
