/// <summary>
/// The snail model on the equipment screen: it wears the loadout it is given (the screen's
/// preview) instead of the player's, and only shows the weapon's model, which never fights.
/// </summary>
public class PreviewEquipmentController : EquipmentController
{
    private ILoadout _previewLoadout;

    /// <summary>
    /// Wears the loadout, and follows its changes from now on.
    /// </summary>
    public void Set(ILoadout loadout)
    {
        if (_loadout != null)
        {
            _loadout.LoadoutChanged -= Set;
        }
        _previewLoadout = loadout;
        Init();
    }

    protected override ILoadout GetLoadout()
    {
        return _previewLoadout;
    }

    protected override void SetWeapon(WeaponProfile profile)
    {
        WeaponLoadout = _equipmentSlotByType[profile.ProfileType].Equip(profile);
    }
}
