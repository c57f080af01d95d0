/*
 * Holds the equipped weapon and cosmetic profiles for one snail and converts them to and from
 * JSON. Slots start from placeholder profiles that stand for an empty slot. The bulk Set methods
 * route each profile through TrySet, which dispatches on its runtime type to a typed Set overload.
 * Bulk updates pass trigger false per slot and raise LoadoutChanged once at the end. JSON goes
 * through SnailLoadoutData, which stores game item ids for seven slots; Bag and Tombstone are not
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SkyVu.Common.Schema;
using SkyVu.SkyVuEngine.Core;

public class SnailLoadout : ILoadout
{
  public const string DEFAULT_WEAPON = "cannon";
  
  private event Action _loadoutChanged;

  private void RaiseLoadoutChanged()
  {
    if (_loadoutChanged != null)
      _loadoutChanged();
  }

  public event Action LoadoutChanged
  {
    add { _loadoutChanged += value; }
    remove { _loadoutChanged -= value; }
  }
  public ShellProfile ShellSkin
  {
    get;
    private set;
  }
  public WeaponProfile Weapon
  {
    get;
    private set;
  }
  public WeaponProfile LobbyWeapon
  {
    get;
    private set;
  }
  public HelmetProfile Helmet
  {
    get;
    private set;
  }
  public FaceProfile Face
  {
    get;
    private set;
  }
  public EarsProfile Ears
  {
    get;
    private set;
  }
  public EyesProfile Eyes
  {
    get;
    private set;
  }
  public BagProfile Bag
  {
    get;
    private set;
  }
  public TombstoneProfile Tombstone
  {
    get;
    private set;
  }
  /// <summary>
  /// Builds a new array on each call with only the five cosmetic slots. Weapon, LobbyWeapon, Bag
  /// and Tombstone are left out, which limits what Equals, IsEquipped and Clone compare or copy
  /// through it.
  /// </summary>
  public BaseProfile[] Profiles
  {
    get
    {
      return new BaseProfile[] { Helmet, Face, Ears, Eyes, ShellSkin };
    }
  }

  public SnailLoadout()
  {
    Init();
  }

  public SnailLoadout(string json)
  {
    Init();
    Deserialize(json);
  }

  /// <summary>
  /// Slots not given in profiles keep their empty profiles from Init.
  /// </summary>
  public SnailLoadout(params BaseProfile[] profiles)
  {
    Init();
    Set(profiles);
  }

  /// <summary>
  /// Every slot except Bag and Tombstone gets a placeholder, so Serialize can read GameItemId from
  /// each stored slot; Bag and Tombstone start null.
  /// </summary>
  private void Init()
  {
    ShellSkin = ProfileManager.NoShellProfile;
    Weapon = ProfileManager.NoWeaponProfile;
    LobbyWeapon = ProfileManager.NoWeaponProfile;
    Helmet = ProfileManager.NoHelmetProfile;
    Face = ProfileManager.NoFaceProfile;
    Ears = ProfileManager.NoEarsProfile;
    Eyes = ProfileManager.NoEyesProfile;
  }

  /// <summary>
  /// Reads the same JSON that Serialize writes and Save stores under the CurrentLoadout key.
  /// </summary>
  public static SnailLoadout LoadoutFromProperties(string loadout)
  {
    return new SnailLoadout(loadout);
  }

  public static string PropertiesFromLoadout(WeaponProfile weapon, HelmetProfile helmet, BagProfile bag, TombstoneProfile tombstone)
  {
    // Bag and tombstone are set but, like every bag and tombstone, not serialized.
    return new SnailLoadout(weapon, helmet, bag, tombstone).Serialize();
  }

  public void Save()
  {
    UserManager.UpdateUserCustomData(ToDictionary(), false, true);
  }

  public Dictionary<string, string> ToDictionary()
  {
    return new Dictionary<string, string>
    {
      { "CurrentLoadout", Serialize() }
    };
  }

  public string Serialize()
  {
    return JsonUtility.ToJson(new SnailLoadoutData(this));
  }

  /// <summary>
  /// Unknown ids fall back per slot: the weapon to the default cannon, everything else to its
  /// placeholder. Example: an unknown weapon id plus a helmet id that names a helmet gives the
  /// cannon, that helmet, and an empty face, ears, eyes and shell.
  /// </summary>
  public void Deserialize(string jsonData)
  {
    SnailLoadoutData serializedLoadout = SnailLoadoutData.FromJson(jsonData);

    WeaponProfile weaponProfile = ProfileManager.Instance.GetWeaponProfile(serializedLoadout.weaponId) ?? ProfileManager.Instance.GetWeaponProfile(DEFAULT_WEAPON);
    WeaponProfile lobbyWeaponProfile = ProfileManager.Instance.GetWeaponProfile(serializedLoadout.lobbyWeaponId) ?? ProfileManager.NoWeaponProfile;
    HelmetProfile helmetProfile = ProfileManager.Instance.GetHelmetProfile(serializedLoadout.helmetId) ?? ProfileManager.NoHelmetProfile;
    FaceProfile faceProfile = ProfileManager.Instance.GetFaceProfile(serializedLoadout.faceId) ?? ProfileManager.NoFaceProfile;
    EarsProfile earsProfile = ProfileManager.Instance.GetEarsProfile(serializedLoadout.earsId) ?? ProfileManager.NoEarsProfile;
    EyesProfile eyesProfile = ProfileManager.Instance.GetEyesProfile(serializedLoadout.eyesId) ?? ProfileManager.NoEyesProfile;
    ShellProfile shellSkinProfile = ProfileManager.Instance.GetShellSkinProfile(serializedLoadout.shellSkinId) ?? ProfileManager.NoShellProfile;

    // Slots are set without events and one LoadoutChanged is raised below. LobbyWeapon is assigned
    // afterwards because setting a weapon through Set also overwrites LobbyWeapon.
    Set(false, weaponProfile, helmetProfile, faceProfile, earsProfile, eyesProfile, shellSkinProfile);
    LobbyWeapon = lobbyWeaponProfile;

    RaiseLoadoutChanged();
  }

  public ILoadout Clone()
  {
    // The five profiles go through the params constructor. Weapon and LobbyWeapon are copied
    // directly, so a display-only lobby weapon is kept as is. Bag and Tombstone stay null in the
    // clone.
    SnailLoadout loadout = new SnailLoadout(Profiles)
    {
      Weapon = this.Weapon,
      LobbyWeapon = this.LobbyWeapon
    };
    return loadout;
  }
  
  /// <summary>
  /// Checks only that each of this loadout's five profiles occurs somewhere in the other's;
  /// weapons, bag and tombstone are not compared.
  /// </summary>
  public bool Equals(ILoadout other)
  {
    var otherProfiles = other.Profiles;
    foreach (var profile in Profiles)
    {
      if (!otherProfiles.Contains(profile))
        return false;
    }
    return true;
  }

  /// <summary>
  /// IsEquipped also counts the combat Weapon; IsEquippedLobby counts only the five profiles and
  /// LobbyWeapon.
  /// </summary>
  public bool IsEquipped(BaseProfile profile)
  {
    return Profiles.Contains(profile) || LobbyWeapon == profile || Weapon == profile;
  }

  public bool IsEquippedLobby(BaseProfile profile)
  {
    return Profiles.Contains(profile) || LobbyWeapon == profile;
  }

  /// <summary>
  /// Item types not listed throw ArgumentException.
  /// </summary>
  public BaseProfile Get(Constants.ItemType type)
  {
    switch (type)
    {
      case Constants.ItemType.weapon:
        return this.Weapon;
      case Constants.ItemType.helmet:
        return this.Helmet;
      case Constants.ItemType.face:
        return this.Face;
      case Constants.ItemType.ears:
        return this.Ears;
      case Constants.ItemType.eyes:
        return this.Eyes;
      case Constants.ItemType.tombstone:
        return this.Tombstone;
      default:
	throw new ArgumentException(string.Format("{0} is an unrecognized loadout type", type));
    }
  }

  /// <summary>
  /// Copies the other loadout's weapons and five profiles with per-slot events suppressed.
  /// LobbyWeapon is assigned after TrySet because a weapon that is not display-only fills both
  /// weapon slots.
  /// </summary>
  public void Set(ILoadout other, bool trigger = true)
  {
    TrySet(other.Weapon, false);
    LobbyWeapon = other.LobbyWeapon;

    BaseProfile[] profiles = other.Profiles;
    Set(false, profiles);

    if (trigger)
      RaiseLoadoutChanged();
  }

  public void Set(params BaseProfile[] profiles)
  {
    Set(false, profiles);
    RaiseLoadoutChanged();
  }

  /// <summary>
  /// trigger is passed to every slot, so true raises one event per profile; the params overload
  /// above passes false and raises once.
  /// </summary>
  public void Set(bool trigger, params BaseProfile[] profiles)
  {
    foreach (BaseProfile profile in profiles)
    {
      TrySet(profile, trigger);
    }
  }

  /// <summary>
  /// A profile of none of these types, null included, matches no branch and changes nothing.
  /// </summary>
  public void TrySet(BaseProfile profile, bool trigger = true)
  {
    if (profile is WeaponProfile)
    {
      if (profile == null)
      {
	profile = ProfileManager.Instance.GetWeaponProfile(DEFAULT_WEAPON);
      }
      Set(profile as WeaponProfile, trigger);
    }
    else if (profile is HelmetProfile)
      Set(profile as HelmetProfile, trigger);
    else if (profile is FaceProfile)
      Set(profile as FaceProfile, trigger);
    else if (profile is EarsProfile)
      Set(profile as EarsProfile, trigger);
    else if (profile is EyesProfile)
      Set(profile as EyesProfile, trigger);
    else if (profile is ShellProfile)
      Set(profile as ShellProfile, trigger);
    else if (profile is BagProfile)
      Set(profile as BagProfile, trigger);
    else if (profile is TombstoneProfile)
      Set(profile as TombstoneProfile, trigger);
  }

  /// <summary>
  /// A weapon only clears LobbyWeapon, and only when it is the one shown there; Weapon is never
  /// cleared here. Other profiles are compared to the slots in turn, and the first match is reset
  /// to its placeholder; Bag and Tombstone are not checked. With trigger true the event fires even
  /// when nothing matched.
  /// </summary>
  public void TryUnset(BaseProfile profile, bool trigger = true)
  {
    if (profile is WeaponProfile)
    {
      if ((Weapon == profile && LobbyWeapon == profile) || LobbyWeapon == profile)
      {
        LobbyWeapon = ProfileManager.NoWeaponProfile;
      }
    }
    else if (Helmet == profile)
      Helmet = ProfileManager.NoHelmetProfile;
    else if (Face == profile)
      Face = ProfileManager.NoFaceProfile;
    else if (Ears == profile)
      Ears = ProfileManager.NoEarsProfile;
    else if (Eyes == profile)
      Eyes = ProfileManager.NoEyesProfile;
    else if (ShellSkin == profile)
      ShellSkin = ProfileManager.NoShellProfile;
    if (trigger)
      RaiseLoadoutChanged();
  }

  /// <summary>
  /// A display-only weapon goes only to LobbyWeapon; any other weapon fills both slots. Example:
  /// equipping a display-only weapon over the cannon leaves Weapon as the cannon. Null resets
  /// LobbyWeapon only.
  /// </summary>
  public void Set(WeaponProfile weaponProfile, bool trigger)
  {
    if (weaponProfile != null)
    {
      if (weaponProfile.IsDisplayOnly)
        LobbyWeapon = weaponProfile;
      else
        Weapon = LobbyWeapon = weaponProfile;
    }
    else
    {
      LobbyWeapon = ProfileManager.NoWeaponProfile;
    }

    if (trigger)
      RaiseLoadoutChanged();
  }

  public void Set(HelmetProfile helmetProfile, bool trigger)
  {
    this.Helmet = helmetProfile;
    if (trigger)
      RaiseLoadoutChanged();
  }

  public void Set(EarsProfile profile, bool trigger)
  {
    Ears = profile;
    if (trigger)
      RaiseLoadoutChanged();
  }

  public void Set(EyesProfile profile, bool trigger)
  {
    Eyes = profile;
    if (trigger)
      RaiseLoadoutChanged();
  }

  public void Set(FaceProfile profile, bool trigger)
  {
    Face = profile;
    if (trigger)
      RaiseLoadoutChanged();
  }

  public void Set(ShellProfile profile, bool trigger)
  {
    ShellSkin = profile;
    if (trigger)
      RaiseLoadoutChanged();
  }

  public void Set(BagProfile bagProfile, bool trigger)
  {
    Bag = bagProfile;
    if (trigger)
      RaiseLoadoutChanged();
  }

  public void Set(TombstoneProfile tombstoneProfile, bool trigger)
  {
    Tombstone = tombstoneProfile;
    if (trigger)
      RaiseLoadoutChanged();
  }

  /// <summary>
  /// Sets the cannon as both weapons and clears helmet, face and ears; the other slots keep their
  /// profiles, and no event is raised.
  /// </summary>
  public void SetDefaultLoadout()
  {
    Weapon = ProfileManager.Instance.GetWeaponProfile(DEFAULT_WEAPON);
    LobbyWeapon = Weapon;
    Helmet = ProfileManager.NoHelmetProfile;
    Face = ProfileManager.NoFaceProfile;
    Ears = ProfileManager.NoEarsProfile;
  }

  /// <summary>
  /// Serialized shape of a loadout: public id fields that JsonUtility writes and reads. The
  /// constructor needs each of the seven stored slots to be non-null.
  /// </summary>
  private struct SnailLoadoutData
  {
    public string weaponId;
    public string helmetId;
    public string lobbyWeaponId;
    public string faceId;
    public string earsId;
    public string eyesId;
    public string shellSkinId;

    public SnailLoadoutData(ILoadout loadout)
    {
      weaponId = loadout.Weapon.GameItemId;
      helmetId = loadout.Helmet.GameItemId;
      lobbyWeaponId = loadout.LobbyWeapon.GameItemId;
      faceId = loadout.Face.GameItemId;
      earsId = loadout.Ears.GameItemId;
      eyesId = loadout.Eyes.GameItemId;
      shellSkinId = loadout.ShellSkin.GameItemId;
    }

    public static SnailLoadoutData FromJson(string jsonData)
    {
      return JsonUtility.FromJson<SnailLoadoutData>(jsonData);
    }

    public string ToJson()
    {
      return JsonUtility.ToJson(this);
    }
  }
}
