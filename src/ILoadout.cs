using System;

/// <summary>
/// A snail's equipment: the combat weapon, the weapon shown in the lobby, and the cosmetic slots.
/// </summary>
public interface ILoadout
{
    /// <summary>
    /// Raised when a slot changes.
    /// </summary>
    event Action LoadoutChanged;

    WeaponProfile Weapon { get; }
    WeaponProfile LobbyWeapon { get; }
    HelmetProfile Helmet { get; }
    FaceProfile Face { get; }
    EarsProfile Ears { get; }
    EyesProfile Eyes { get; }
    ShellProfile ShellSkin { get; }

    /// <summary>
    /// The cosmetic slots: helmet, face, ears, eyes and shell.
    /// </summary>
    BaseProfile[] Profiles { get; }

    ILoadout Clone();
    bool Equals(ILoadout other);
    bool IsEquipped(BaseProfile profile);
    BaseProfile Get(Constants.ItemType type);

    /// <summary>
    /// Copies the other loadout's weapons and cosmetic slots into this one.
    /// </summary>
    void Set(ILoadout other, bool trigger = true);

    /// <summary>
    /// Puts the profile in the slot of its kind; a profile of a kind without a slot is ignored.
    /// </summary>
    void TrySet(BaseProfile profile, bool trigger = true);

    /// <summary>
    /// Empties the slot that holds the profile; the combat weapon is never emptied.
    /// </summary>
    void TryUnset(BaseProfile profile, bool trigger = true);

    string Serialize();
}
