/// <summary>
/// The classes of weapon, named by the WeaponClass text of a weapon's data; kills are counted per
/// class.
/// </summary>
public enum WeaponClass
{
    Cannon,
    Rocket
}
