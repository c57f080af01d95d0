/*
 * Base for an equipment attachment point, registered by its item Type in EquipmentController.
 * Equip returns the LoadoutController of what it equipped, and SetWeapon treats null as nothing
 * equipped.
 */
using Snails;
using UnityEngine;

public abstract class EquipmentSlot : MonoBehaviour
{
    public Constants.ItemType Type { get { return _type; } }

    [SerializeField] protected Constants.ItemType _type;

    protected LoadoutController _loadoutItem;

    public abstract LoadoutController Equip( ILoadout loadout );
    public abstract LoadoutController Equip( BaseProfile profile );
}
