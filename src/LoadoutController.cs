using UnityEngine;

/// <summary>
/// Sits on a piece of equipment put on a snail by an EquipmentSlot and tells which item it shows.
/// The weapon's model also carries the BaseWeapon that fires it.
/// </summary>
public class LoadoutController : MonoBehaviour
{
    public BaseProfile Profile { get; private set; }

    public void Init(BaseProfile profile)
    {
        Profile = profile;
    }
}
