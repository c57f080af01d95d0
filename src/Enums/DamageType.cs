namespace Enums
{
    /// <summary>
    /// What caused a hit: another player's weapon, or the victim itself.
    /// </summary>
    public enum DamageType
    {
        ByWeapon,
        BySuicide
    }
}
