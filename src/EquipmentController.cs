/*
 * Builds a character's visible equipment from a loadout. The local or offline player reads
 * EquipmentManager; remote players read the JSON in their owner's "CurrentLoadout" Photon
 * property. Set equips each profile into a slot looked up by item type, then the weapon, and
 * SetWeapon also pushes weapon settings into movement, health and damageable sections. A remote
 * "rocketAdminDisplay" weapon is held back until two PlayFab lookups confirm the owner's isAdmin
 * flag; otherwise the "none" weapon is equipped. Equipment is rebuilt when the local loadout
 * changes outside a game mode, and when a remote owner's Photon settings change.
 */
using Snails;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;
using ExitGames.Client.Photon;
using PlayFab.ClientModels;

[DisallowMultipleComponent]
public class EquipmentController : Photon.MonoBehaviour
{
    public LoadoutController WeaponLoadout { get; protected set; }
    public LoadoutController HelmetLoadout { get; protected set; }
    public LoadoutController BagLoadout { get; protected set; }

    public Transform WeaponContainer { get { return _weaponContainer; } }
    public Transform HelmetContainer { get { return _helmetContainer; } }
    public Transform FaceContainer { get { return _faceContainer; } }
    public Transform EarsContainer { get { return _earsContainer; } }

    [SerializeField] protected SnailController _snail;
    [SerializeField] protected MovableController _movable;
    [SerializeField] protected DamageableController _damageable;
    [SerializeField] protected Health _health;
    [SerializeField] private AnimatedRespawnOnDeathController _deathController;

    [SerializeField] protected Transform _weaponContainer;
    [SerializeField] protected Transform _helmetContainer;
    [SerializeField] protected Transform _faceContainer;
    [SerializeField] protected Transform _earsContainer;
    [SerializeField] protected Transform _bagContainer;

    [SerializeField] protected List<EquipmentSlot> _equipmentSlots;

    /// <summary>
    /// Set by SetWeapon for non-display weapons; AnimatedRespawnOnDeathController reads it when
    /// flinging the weapon piece.
    /// </summary>
    public BaseWeapon _weapon;

    protected ILoadout _loadout;
    protected Dictionary<Constants.ItemType, EquipmentSlot> _equipmentSlotByType;

    /// <summary>
    /// These two hold the pending admin-only weapon and the account id being checked across the
    /// asynchronous lookups.
    /// </summary>
    private WeaponProfile _cachedProfileToValidate;
    private string _cachedPlayfabIdToValidate;

    private void OnDestroy()
    {
        if (_loadout != null)
        {
            _loadout.LoadoutChanged -= Set;
        }

        if (PhotonConnectionManager.IsInstantiated)
        {
            PhotonConnectionManager.Instance.PhotonPlayerSettingsChanged -= OnPhotonPlayerSettingsChanged;
        }

        UserManager.RemoteUserInfoFetchSucceeded -= OnRemoteUserInfoFetched;
        UserManager.DisplayNameFetchFailed -= OnFetchInfoFailed;
        UserManager.CustomReadOnlyDataFetchSucceeded -= HandleDataFetchSucceeded;
        UserManager.CustomReadOnlyDataFetchFailed -= OnFetchInfoFailed;
    }

    public virtual void Init()
    {
        _loadout = GetLoadout();

        Set();

        if (GameManager.Instance.HasGameMode == false)
        {
            _loadout.LoadoutChanged += Set;
        }

        // Removing before adding keeps repeated Init calls from subscribing twice.
        PhotonConnectionManager.Instance.PhotonPlayerSettingsChanged -= OnPhotonPlayerSettingsChanged;
        PhotonConnectionManager.Instance.PhotonPlayerSettingsChanged += OnPhotonPlayerSettingsChanged;
    }

    private void OnPhotonPlayerSettingsChanged(PhotonPlayer player)
    {
        if (player == null || photonView == null || photonView.owner == null) return;

        // Only remote copies reload, and only for the player whose settings changed; the local
        // player follows LoadoutChanged instead.
        if (photonView.isMine == false && player.ID == photonView.owner.ID)
        {
            _loadout = GetLoadout();
            Set();
        }
    }

    protected virtual ILoadout GetLoadout()
    {
        // Local player - who should only have access to their own Equipment.Loadout
        if (PhotonNetwork.inRoom == false || photonView.isMine == true)
        {
            return EquipmentManager.Loadout;
        }

        // Else a remote player
        Hashtable playerProperties = photonView.owner.CustomProperties;

        if (playerProperties == null)
        {
            Debug.LogErrorFormat( "Player({1}) \"{0}\" didn't have any properties! Using default loadout.",
                photonView.owner.NickName, photonView.owner.ID );
            // Missing properties or an empty loadout string fall back to a default SnailLoadout,
            // so equipping still proceeds.
            return new SnailLoadout();
        }

        string jsonLoadout = playerProperties[ "CurrentLoadout" ] as string;
        
        if (string.IsNullOrEmpty( jsonLoadout ) == true)
        {
            Debug.LogErrorFormat( "Player({1}) \"{0}\" didn't have a loadout property set! Using default loadout.",
                photonView.owner.NickName, photonView.owner.ID );
            return new SnailLoadout();
        }

        Debug.LogFormat( "Loading equipment for player({0}) \"{1}\":\n{2}",
            photonView.owner.ID, photonView.owner.NickName, jsonLoadout );

        return new SnailLoadout( jsonLoadout );
    }

    protected void Set()
    {
        foreach (var profile in _loadout.Profiles)
        {
            SetProfile( profile );
        }

        // Outside a room, or in the lobby scene, the lobby weapon is shown instead of the match
        // weapon.
        if (PhotonNetwork.inRoom == false || SceneManager.GetActiveScene().name == Constants.SceneNames.Scenes.Lobby.ToString())
        {
            SetProfile( _loadout.LobbyWeapon );
        }
        else
        {
            SetProfile( _loadout.Weapon );
        }
    }

    protected virtual void SetProfile( BaseProfile profile )
    {
        // The slot lookup is built on first use, so SetProfile works even before any other setup.
        if (_equipmentSlotByType == null)
        {
            LoadEquipmentSlots();
        }
        
       if (profile is WeaponProfile)
        {
            if (profile.GameItemId == "rocketAdminDisplay" && photonView != null && photonView.owner != null && !photonView.isMine)
            {
                _cachedProfileToValidate = profile as WeaponProfile;
                // The owner's UserId is the account Photon authenticated; the nickname is the owner's to choose.
                _cachedPlayfabIdToValidate = photonView.owner.UserId;
                // UserManager's events are static and shared across lookups, so the handlers
                // filter answers by the cached account id.
                UserManager.RemoteUserInfoFetchSucceeded += OnRemoteUserInfoFetched;
                UserManager.DisplayNameFetchFailed += OnFetchInfoFailed;
                UserManager.FetchUserInfo( _cachedPlayfabIdToValidate );
            }
            else
            {
                SetWeapon( profile as WeaponProfile );
            }
        }
        else
        {
            EquipmentSlot slot;

            // A profile whose type has no slot is logged and skipped; it gets neither
            // AfterSetProfile nor the fade refresh below.
            if (_equipmentSlotByType.TryGetValue( profile.ProfileType, out slot ) == false)
            {
                Debug.LogErrorFormat( "Tried to set profile {0} of type {1}, but couldn't find a slot to equip it in",
                    profile.GameItemId, profile.ProfileType );
                return;
            }

            slot.Equip( profile );
       
            AfterSetProfile();
        }

        if (_snail != null)
        {
            // Re-applies the snail's current fade so newly equipped renderers match the rest of
            // the body.
            _snail.Fade( _snail.FadePercentage, false );
        }
    }

    private void LoadEquipmentSlots()
    {
        _equipmentSlotByType = new Dictionary<Constants.ItemType, EquipmentSlot>();

        foreach (var slot in _equipmentSlots)
        {
            // Each slot type may appear only once, because Dictionary.Add throws on a repeated
            // key.
            _equipmentSlotByType.Add( slot.Type, slot );
        }
    }

    private void OnRemoteUserInfoFetched(UserAccountInfo info)
    {
        // Another lookup's answer: keep waiting for this owner's.
        if (info.PlayFabId != _cachedPlayfabIdToValidate) return;

        UserManager.DisplayNameFetchFailed -= OnFetchInfoFailed;
        UserManager.RemoteUserInfoFetchSucceeded -= OnRemoteUserInfoFetched;

        // The second stage swaps to the read-only data events and requests only the isAdmin key
        // for the same account.
        UserManager.CustomReadOnlyDataFetchSucceeded += HandleDataFetchSucceeded;
        UserManager.CustomReadOnlyDataFetchFailed += OnFetchInfoFailed;
        
        _cachedPlayfabIdToValidate = info.PlayFabId;

        List<string> keys = new List<string>();

        keys.Add(Enums.PlayerDataKeys.isAdmin.ToString());

        UserManager.FetchUserCustomReadOnlyData(_cachedPlayfabIdToValidate, keys);

    }

    private void HandleDataFetchSucceeded( Dictionary<string,string> playerData )
    {
        // Another player's data: keep waiting for this owner's.
        if (!playerData.ContainsKey("PFID") || playerData["PFID"] != _cachedPlayfabIdToValidate) return;

        UserManager.CustomReadOnlyDataFetchSucceeded -= HandleDataFetchSucceeded;
        UserManager.CustomReadOnlyDataFetchFailed -= OnFetchInfoFailed;

        if (playerData.ContainsKey("PFID") && playerData["PFID"] == _cachedPlayfabIdToValidate)
        {
            if (playerData.ContainsKey(Enums.PlayerDataKeys.isAdmin.ToString()))
            {
                // Boolean.Parse accepts only "true" or "false", in any letter case, and throws on
                // other text. A false value, or a missing key, ends in the "none" weapon below.
                if (Boolean.Parse(playerData[Enums.PlayerDataKeys.isAdmin.ToString()]))
                {
                    SetWeapon(_cachedProfileToValidate);
                    return;
                }
                else
                {
                    Debug.LogError("User is a dirty hacker");
                }
            }
            else
            {
                Debug.LogError("User is a dirty hacker");
            }
        }

        SetWeapon(ProfileManager.NoWeaponProfile);
    }

    private void OnFetchInfoFailed(string error)
    {
        // Unsubscribes from both stages at once, since the failure can come from either lookup.
        UserManager.DisplayNameFetchFailed -= OnFetchInfoFailed;
        UserManager.CustomReadOnlyDataFetchFailed -= OnFetchInfoFailed;
        UserManager.CustomReadOnlyDataFetchSucceeded -= HandleDataFetchSucceeded;
        UserManager.RemoteUserInfoFetchSucceeded -= OnRemoteUserInfoFetched;

        Debug.LogError("Failed to validate profile. Falling back to none profile.");
        SetWeapon(ProfileManager.NoWeaponProfile);
    }

    protected virtual void AfterSetProfile()
    {
        _snail.GetRenderers();
    }

    protected virtual void SetWeapon( WeaponProfile profile )
    {
        // The weapon's slot must exist for its ProfileType, otherwise the indexer throws; a null
        // result from Equip means nothing was equipped and the rest is skipped.
        WeaponLoadout = _equipmentSlotByType[profile.ProfileType].Equip( profile );

        if (WeaponLoadout == null) return;

        // Display-only weapons are only shown: they get no BaseWeapon setup and no stat changes.
        if (profile.IsDisplayOnly == false)
        {
            _weapon = WeaponLoadout.GetComponent<BaseWeapon>();

            // If we're the local player or we're playing solo
            if (PhotonNetwork.inRoom == false || photonView.isMine == true)
            {
                // Only the local or offline player applies movement settings; remote copies just
                // record the profile on the weapon.
                _weapon.LoadProfile( profile );

                _movable.LoadProfile( profile );
            }
            else // We're a remote player
            {
                _weapon.SetProfile( profile );
            }

            _weapon.Init( _snail );

            if (_health != null)
            {
                _health.LoadProfile( profile );
            }

            if (_damageable != null)
            {
                // DamageableController.LoadProfile itself returns early on owned views, so armor
                // values end up applied only on remote copies.
                _damageable.LoadProfile( profile );
            }
        }

        AfterSetProfile();
    }

    protected virtual void SetTombstone( TombstoneProfile profile )
    {
        if (profile != null && GameManager.Instance.HasGameMode == true && _deathController != null)
        {
            // The death controller needs this profile before it can spawn a tombstone; it is
            // passed on only during a game mode.
            _deathController.TombstoneProfile = profile;
        }
    }
}
