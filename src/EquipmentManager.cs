/*
 * Keeps the local player's equipped items in one SnailLoadout and builds its starting state once
 * the item profiles and the user's custom data have both arrived, in either order. Init must run
 * first: it replaces the loadout, clears the readiness flags and re-subscribes the handlers so
 * none are attached twice. A stored "CurrentLoadout" string restores the loadout; without one, a
 * default is set, saved and published to the Photon player properties. Successful game item
 * purchases are also passed to the loadout.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Encapsulates all of the user's equippable items and provides an interface for switching between them
/// Manages the persistence to Playfab
/// </summary>
public static class EquipmentManager
{
	private static bool _profilesLoaded;
	private static bool _customDataLoaded;
	private static Dictionary<string, string> _customDataCache = null;

	public static bool IsInitialized { get; private set; }
	private static SnailLoadout _snailLoadout;
	public static ILoadout Loadout
	{
		get
		{
			if (_snailLoadout == null)
			{
				_snailLoadout = new SnailLoadout();
			}
			return _snailLoadout;
		}
	}
	
	/// <summary>
	/// Reads and writes _snailLoadout directly rather than through Loadout, so Init or Loadout must
	/// have created the instance first.
	/// </summary>
	public static WeaponProfile Weapon
	{
		get { return _snailLoadout.Weapon; }
		set { _snailLoadout.Set(value); }
	}

	public static HelmetProfile Helmet
	{
		get { return _snailLoadout.Helmet; }
		set { _snailLoadout.Set(value); }
	}

	public static BagProfile Bag
	{
		get { return _snailLoadout.Bag; }
		set { _snailLoadout.Set(value, true); }
	}

	public static TombstoneProfile Tombstone
	{
		get { return _snailLoadout.Tombstone; }
		set { _snailLoadout.Set(value, true); }
	}

	/// <summary>
	/// Handlers attach to whichever loadout instance exists when they subscribe. Init swaps in a
	/// new instance, so handlers added before it stay on the old one.
	/// </summary>
	public static event Action LoadoutChanged
	{
		add { _snailLoadout.LoadoutChanged += value; }
		remove { _snailLoadout.LoadoutChanged -= value; }
	}

	public static string CurrentLoadout {
		get { return _snailLoadout.Serialize(); }
	}

	public static void Init()
	{
		_snailLoadout = new SnailLoadout();
		// The new loadout waits for this session's profiles and custom data, not the last one's.
		_profilesLoaded = false;
		_customDataLoaded = false;
		_customDataCache = null;

		TearDownListeners();
		SetupListeners();
	}

	#region Listener Setup & Invocation
	private static void SetupListeners()
	{
		PurchasingManager.PurchaseGameItemSucceeded += TryEquipPurchase;
		UserManager.CustomDataFetchSucceeded += OnCustomDataFetched;
		ProfileManager.Instance.LoadProfilesCompleted += OnProfilesLoaded;
	}

	private static void TearDownListeners()
	{
		PurchasingManager.PurchaseGameItemSucceeded -= TryEquipPurchase;
		UserManager.CustomDataFetchSucceeded -= OnCustomDataFetched;
		if (ProfileManager.IsInstantiated)
		{
			ProfileManager.Instance.LoadProfilesCompleted -= OnProfilesLoaded;
		}
	}

	/// <summary>
	/// Whichever of this and OnCustomDataFetched runs second builds the loadout, and each
	/// unsubscribes itself so it runs once per Init. For example, if custom data arrives first it
	/// is cached, and this call then sees _customDataLoaded and builds from that cache.
	/// </summary>
	private static void OnProfilesLoaded()
	{
		Debug.Log("EquipmentManager -> Profiles loaded");
		ProfileManager.Instance.LoadProfilesCompleted -= OnProfilesLoaded;
		if (_customDataLoaded)
		{
			SetupInitialLoadout(_customDataCache);
		}
		_profilesLoaded = true;
	}

	private static void OnCustomDataFetched(Dictionary<string, string> customData)
	{
		Debug.Log("EquipmentManager -> User CustomData fetched");
		UserManager.CustomDataFetchSucceeded -= OnCustomDataFetched;
		if (_profilesLoaded)
		{
			SetupInitialLoadout(customData);
		}
		else
		{
			_customDataCache = customData;
		}
		_customDataLoaded = true;
	}

	private static void SetupInitialLoadout(Dictionary<string, string> customData)
	{
		string loadout;
		// Get initial loadout
		customData.TryGetValue("CurrentLoadout", out loadout);
		// A missing key leaves loadout null, so a missing value and an empty one both take the
		// default path. Only that path saves and publishes.
		if (!string.IsNullOrEmpty(loadout))
		{
			_snailLoadout.Deserialize(loadout);
		}
		else
		{
			_snailLoadout.SetDefaultLoadout();
			Save();
			UpdatePhotonPlayerLoadoutProperties();
		}
		IsInitialized = true;
	}
	#endregion Listener Setup & Invocation
	
	private static void TryEquipPurchase(string gameItemId, Enums.CurrencyType currency)
	{
		BaseProfile profile = Utils.SelfInstantiatingSingleton <ProfileManager>.Instance.GetUnknownProfile(gameItemId);
		_snailLoadout.TrySet(profile, true);
	}

	public static void UpdatePhotonPlayerLoadoutProperties()
	{
		// When not connected, the player properties are left untouched. The key is the same one
		// SetupInitialLoadout reads from custom data.
		if (PhotonNetwork.connectedAndReady)
		{
			Hashtable playerProps = PhotonNetwork.player.CustomProperties;
			playerProps["CurrentLoadout"] = _snailLoadout.Serialize();
			PhotonNetwork.SetPlayerCustomProperties(playerProps);
		}
	}

	/// <summary>
	/// Saves the current equipment setup to PlayFab
	/// </summary>
	public static void Save()
	{
		_snailLoadout.Save();
	}
}
