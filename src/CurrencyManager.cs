using System;
using System.Collections.Generic;
using System.Linq;
using Snails;
using UnityEngine;

/// <summary>
/// Manages currencies
/// </summary>
public static class CurrencyManager
{
	/// <summary>
	/// Returns the display-friendly name of the currency type
	/// </summary>
	///
	/// <param name="type">
	/// The currency to get the display name of
	/// </param>
	///
	/// <returns>
	/// The display-friendly name of the currency
	/// </returns>
	public static string DisplayName(Enums.CurrencyType type)
	{
		switch (type)
		{
			case Enums.CurrencyType.ST:
				return "Stars";
			case Enums.CurrencyType.GP:
				return "Coins";
			case Enums.CurrencyType.GM:
				return "Gems";
			case Enums.CurrencyType.PT:
				return "Points";
			case Enums.CurrencyType.RM:
				return "$";
			default:
				// Any currency without a case here throws, so a new CurrencyType value needs its
				// own display name.
				throw new ArgumentOutOfRangeException(string.Format("{0} does not have a display name", type));
		}
	}

	private static event Action<Enums.CurrencyType, int> _currencyChanged;

	public static event Action<Enums.CurrencyType, int> CurrencyChanged
	{
		add { _currencyChanged += value; }
		remove { _currencyChanged -= value; }
	}

	private static void RaiseCurrencyChanged(Enums.CurrencyType type, int newValue)
	{
		if (_currencyChanged != null)
		{
			_currencyChanged(type, newValue);
		}
	}

	public static bool IsFullyLoaded { get; private set; }

	/// <summary>
	/// The proxy is fixed to the PlayFab singleton when the class is first used and is never
	/// swapped.
	/// </summary>
	private static INetworkInventoryProxy _inventoryProxy = PlayFabInventoryProxy.Instance;

	/// <summary>
	/// Used to cache currency values
	/// </summary>
	private static Dictionary<Enums.CurrencyType, int> _localCurrencies = new Dictionary<Enums.CurrencyType, int>();
	private static Dictionary<Enums.CurrencyType, Sprite> _currencySprites = new Dictionary<Enums.CurrencyType, Sprite>();

	/// <summary>
	/// Listens for currency fetches and loads the currency sprites
	/// </summary>
	public static void Init()
	{
		IsFullyLoaded = false;
		// Removing before adding keeps repeated Init calls from subscribing the handler twice.
		_inventoryProxy.FetchCurrencySucceeded -= OnFetchCurrencySucceeded;
		_inventoryProxy.FetchCurrencySucceeded += OnFetchCurrencySucceeded;
		LoadCurrencySprites();
	}

	public static void Refresh()
	{
		_inventoryProxy.FetchInventory();
	}

	/// <summary>
	/// Returns the image for the specified currency type
	/// </summary>
	/// <param name="type">
	/// Type. The type of currency
	/// </param>
	/// <returns>
	/// The Sprite for the specified currency type
	/// </returns>
	public static Sprite GetCurrencyImage(Enums.CurrencyType type)
	{
		Sprite image;
		// A type with no entry returns null, so callers must handle a missing sprite.
		_currencySprites.TryGetValue(type, out image);
		return image;
	}

	public static int GetCurrencyByType(Enums.CurrencyType type)
	{
		int result = 0;
		// A currency not yet fetched reads as 0, so any positive cost is unaffordable until the
		// first fetch arrives.
		_localCurrencies.TryGetValue(type, out result);
		return result;
	}

	public static bool CanAfford(BaseProfile profile)
	{
		var cost = profile.Cost;
		if (cost == null)
		{
			// Free items
			return true;
		}

		var currencies = cost.Keys.ToList();
		if (currencies.Count == 0)
		{
			return true;
		}

		// Every currency in the cost must be covered. For example, a cost of 100 GP and 5 GM with
		// a balance of 150 GP and 3 GM returns false.
		foreach (Enums.CurrencyType currency in currencies)
		{
			if (GetCurrencyByType(currency) < cost[currency])
			{
				return false;
			}
		}

		return true;
	}

	public static bool CanAfford(Enums.CurrencyType type, int cost)
	{
		// A balance exactly equal to the cost counts as affordable.
		return GetCurrencyByType(type) >= cost;
	}

	private static void LoadCurrencySprites()
	{
		_currencySprites = new Dictionary<Enums.CurrencyType, Sprite>();
		foreach (Enums.CurrencyType currencyType in Enum.GetValues(typeof(Enums.CurrencyType)))
		{
			// Each sprite loads from a path built from the enum name, such as
			// "Sprites/Currency/GP". Add cannot collide because the dictionary was just recreated.
			_currencySprites.Add(currencyType, Resources.Load<Sprite>(string.Format("Sprites/Currency/{0}", currencyType)));
		}
	}

	private static void OnFetchCurrencySucceeded(Dictionary<string, int> currencies)
	{
		foreach (KeyValuePair<string, int> currency in currencies)
		{
			// Enum.Parse throws on a key that is not a CurrencyType, which stops the update
			// partway through.
			var key = (Enums.CurrencyType)Enum.Parse(typeof(Enums.CurrencyType), currency.Key);
			if (_localCurrencies.ContainsKey(key))
			{
				_localCurrencies[key] = currency.Value;
			}
			else
			{
				_localCurrencies.Add(key, currency.Value);
			}

			// The event fires after the cache is written, so handlers that call GetCurrencyByType
			// see the new value.
			RaiseCurrencyChanged(key, currency.Value);
		}

		// This is set only after every entry has been applied.
		IsFullyLoaded = true;
	}
}
