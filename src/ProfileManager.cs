using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds one profile for every catalog item this game version knows and looks them up by game
/// item id. Each id has a single profile object, so profiles compare by reference. The "No…"
/// profiles stand for an empty slot; they are not in the catalog.
/// </summary>
public class ProfileManager : Utils.SelfInstantiatingSingleton<ProfileManager>
{
    /// <summary>
    /// Resources path of the table that gives each rarity its colour.
    /// </summary>
    private const string RARITY_COLORS_PATH = "RarityToColorList";

    #region Empty slots

    public static readonly ShellProfile NoShellProfile = new ShellProfile(EmptySlotItem("noShell", Constants.ItemType.shell));
    public static readonly WeaponProfile NoWeaponProfile = new WeaponProfile(EmptySlotItem("noWeapon", Constants.ItemType.weapon));
    public static readonly HelmetProfile NoHelmetProfile = new HelmetProfile(EmptySlotItem("noHelmet", Constants.ItemType.helmet));
    public static readonly FaceProfile NoFaceProfile = new FaceProfile(EmptySlotItem("noFace", Constants.ItemType.face));
    public static readonly EarsProfile NoEarsProfile = new EarsProfile(EmptySlotItem("noEars", Constants.ItemType.ears));
    public static readonly EyesProfile NoEyesProfile = new EyesProfile(EmptySlotItem("noEyes", Constants.ItemType.eyes));

    private static GameItem EmptySlotItem(string gameItemId, Constants.ItemType type)
    {
        return new GameItem
        {
            GameItemId = gameItemId,
            ItemType = type.ToString(),
            Title = "None",
            Description = string.Empty,
            Cost = new Dictionary<Enums.CurrencyType, uint>(),
            CustomData = "{\"LevelRequirement\":-1}"
        };
    }

    #endregion Empty slots

    #region Events

    /// <summary>
    /// Raised with the catalog's game items once they have arrived and their profiles are built.
    /// </summary>
    public event Action<List<GameItem>> GameItemsPopulated;

    /// <summary>
    /// Raised after GameItemsPopulated, once every profile can be looked up.
    /// </summary>
    public event Action LoadProfilesCompleted;

    #endregion Events

    private NetworkGameItemProxy _gameItemProxy = new PlayFabGameItemProxy();
    private Dictionary<string, BaseProfile> _profiles = new Dictionary<string, BaseProfile>();
    private Dictionary<string, IAPProfile> _iapProfiles = new Dictionary<string, IAPProfile>();

    /// <summary>
    /// True once the catalog has been turned into profiles.
    /// </summary>
    public bool HasPopulated { get; private set; }

    /// <summary>
    /// The products sold through the mobile stores, by product id.
    /// </summary>
    public Dictionary<string, IAPProfile> IAPProfiles
    {
        get { return _iapProfiles; }
    }

    public ProfileManager()
    {
        _gameItemProxy.FetchGameItemsSucceeded += HandleFetchGameItemsSucceeded;
        _gameItemProxy.FetchGameItemsFailed += HandleFetchGameItemsFailed;
    }

    #region Public Functions

    /// <summary>
    /// Fetches the catalog and builds the profiles; needs a logged-in player. Calling it again
    /// rebuilds them from a fresh catalog.
    /// </summary>
    public void LoadProfiles()
    {
        _gameItemProxy.FetchAllGameItems();
    }

    /// <summary>
    /// The profile of the item, of whatever kind; null for an id with no profile.
    /// </summary>
    public BaseProfile GetUnknownProfile(string gameItemId)
    {
        return GetProfile<BaseProfile>(gameItemId);
    }

    /// <summary>
    /// The profile of the item if it is a T; null for an unknown or null id or a profile of another
    /// kind.
    /// </summary>
    public T GetProfile<T>(string gameItemId) where T : BaseProfile
    {
        BaseProfile profile;
        if (string.IsNullOrEmpty(gameItemId) || !_profiles.TryGetValue(gameItemId, out profile))
        {
            return null;
        }
        return profile as T;
    }

    public WeaponProfile GetWeaponProfile(string gameItemId)
    {
        return GetProfile<WeaponProfile>(gameItemId);
    }

    public HelmetProfile GetHelmetProfile(string gameItemId)
    {
        return GetProfile<HelmetProfile>(gameItemId);
    }

    public FaceProfile GetFaceProfile(string gameItemId)
    {
        return GetProfile<FaceProfile>(gameItemId);
    }

    public EarsProfile GetEarsProfile(string gameItemId)
    {
        return GetProfile<EarsProfile>(gameItemId);
    }

    public EyesProfile GetEyesProfile(string gameItemId)
    {
        return GetProfile<EyesProfile>(gameItemId);
    }

    public ShellProfile GetShellSkinProfile(string gameItemId)
    {
        return GetProfile<ShellProfile>(gameItemId);
    }

    public HealthPickupProfile GetHealthPickupProfile(string gameItemId)
    {
        return GetProfile<HealthPickupProfile>(gameItemId);
    }

    public IAPProfile GetIAPProfile(string productId)
    {
        IAPProfile profile;
        _iapProfiles.TryGetValue(productId, out profile);
        return profile;
    }

    /// <summary>
    /// Every profile of the given kind, in the catalog's order.
    /// </summary>
    public List<BaseProfile> GetProfilesOfType(Constants.ItemType type)
    {
        List<BaseProfile> profiles = new List<BaseProfile>();
        foreach (BaseProfile profile in _profiles.Values)
        {
            if (profile.ProfileType == type)
            {
                profiles.Add(profile);
            }
        }
        return profiles;
    }

    #endregion Public Functions

    #region Private Functions

    private void HandleFetchGameItemsSucceeded(List<GameItem> gameItems)
    {
        _profiles = new Dictionary<string, BaseProfile>();
        _iapProfiles = new Dictionary<string, IAPProfile>();
        RarityToColorList rarityColors = SkyVuResources.Instance.Load<RarityToColorList>(RARITY_COLORS_PATH);

        foreach (GameItem gameItem in gameItems)
        {
            BaseProfile profile = CreateProfile(gameItem);
            if (profile == null)
            {
                continue;
            }

            profile.RarityColor = rarityColors != null ? rarityColors.GetColorForRarity(profile.Rarity) : Color.white;
            _profiles[gameItem.GameItemId] = profile;

            IAPProfile iapProfile = profile as IAPProfile;
            if (iapProfile != null)
            {
                _iapProfiles[iapProfile.GameItemId] = iapProfile;
            }
        }

        Debug.LogFormat("ProfileManager -> {0} profiles built from {1} game items", _profiles.Count, gameItems.Count);
        HasPopulated = true;

        if (GameItemsPopulated != null)
        {
            GameItemsPopulated(gameItems);
        }
        if (LoadProfilesCompleted != null)
        {
            LoadProfilesCompleted();
        }
    }

    private void HandleFetchGameItemsFailed(string error)
    {
        Debug.LogErrorFormat("ProfileManager -> Failed to fetch the game items: {0}", error);
    }

    /// <summary>
    /// The profile for the item's class; null, with a warning, for a class the game has no profile
    /// for.
    /// </summary>
    private static BaseProfile CreateProfile(GameItem gameItem)
    {
        if (string.IsNullOrEmpty(gameItem.ItemType) || !Enum.IsDefined(typeof(Constants.ItemType), gameItem.ItemType))
        {
            Debug.LogWarningFormat("ProfileManager -> Skipping game item {0} of unknown class {1}", gameItem.GameItemId, gameItem.ItemType);
            return null;
        }

        switch (Enum<Constants.ItemType>.Parse(gameItem.ItemType))
        {
            case Constants.ItemType.weapon:
                return new WeaponProfile(gameItem);
            case Constants.ItemType.helmet:
                return new HelmetProfile(gameItem);
            case Constants.ItemType.face:
                return new FaceProfile(gameItem);
            case Constants.ItemType.ears:
                return new EarsProfile(gameItem);
            case Constants.ItemType.eyes:
                return new EyesProfile(gameItem);
            case Constants.ItemType.shell:
                return new ShellProfile(gameItem);
            case Constants.ItemType.bag:
                return new BagProfile(gameItem);
            case Constants.ItemType.tombstone:
                return new TombstoneProfile(gameItem);
            case Constants.ItemType.pickup:
                return new HealthPickupProfile(gameItem);
            case Constants.ItemType.bundle:
                return new BundleProfile(gameItem);
            case Constants.ItemType.iap:
                return new IAPProfile(gameItem);
            default:
                Debug.LogWarningFormat("ProfileManager -> No profile for game item {0} of class {1}", gameItem.GameItemId, gameItem.ItemType);
                return null;
        }
    }

    #endregion Private Functions
}
