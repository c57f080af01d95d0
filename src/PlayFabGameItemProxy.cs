/*
 * Loads the PlayFab catalog named Items_Photon and turns each entry into a GameItem.
 * FetchAllGameItems starts a fresh list and sends the request. On success, every catalog item
 * whose custom data gives a ReleaseVersion above the running game's version is skipped. The rest
 * are converted, with prices and bundled currencies parsed into CurrencyType maps, and the list
 * goes to subscribers. Errors reach the failure event and the log.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class PlayFabGameItemProxy : NetworkGameItemProxy
{
    #region Callback Properties
    private event Action<List<GameItem>> _fetchGameItemsSucceeded;
    public override event Action<List<GameItem>> FetchGameItemsSucceeded
    {
        add
        {
            _fetchGameItemsSucceeded += value;
        }
        remove
        {
            _fetchGameItemsSucceeded -= value;
        }
    }

    private event Action<string> _fetchGameItemsFailed;
    public override event Action<string> FetchGameItemsFailed
    {
        add
        {
            _fetchGameItemsFailed += value;
        }
        remove
        {
            _fetchGameItemsFailed -= value;
        }
    }
    #endregion

    private List<GameItem> _loadedGameItems;
    /// <summary>
    /// Captures the digits right after ReleaseVersion": in the raw custom data; for
    /// {"ReleaseVersion":12} group 1 is "12", while a space after the colon gives no match and the
    /// item counts as version 0.
    /// </summary>
    private Regex _releaseVersionRegex = new Regex("ReleaseVersion\":([0-9]+)");

    public override void FetchAllGameItems()
    {
        // A new list per fetch means a list already handed to subscribers is not changed by a
        // later fetch.
        _loadedGameItems = new List<GameItem>();

        // Only this catalog version is requested, so items in other catalogs never appear.
        PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest() { CatalogVersion = "Items_Photon" }, HandleGetCatalogItems, HandleGetCatalogItemsError);
    }


    private void HandleGetCatalogItems(GetCatalogItemsResult result)
    {
        // The catalog is walked in order, so the output keeps the catalog's order minus the
        // skipped items.
        foreach (CatalogItem catalogItem in result.Catalog)
        {
            if(!IncludeInCurrentVersion(catalogItem))
            {
                continue;
            }

            GameItem item = ConvertToGameItem(catalogItem);
            _loadedGameItems.Add(item);
        }

        if (_fetchGameItemsSucceeded != null)
        {
            // Subscribers receive the proxy's own list instance, not a copy.
            _fetchGameItemsSucceeded(_loadedGameItems);
        }
    }

    private GameItem ConvertToGameItem(CatalogItem catalogItem)
    {
        GameItem gameItem = new GameItem
        {
            GameItemId = catalogItem.ItemId,
            ItemType = catalogItem.ItemClass,
            Title = catalogItem.DisplayName,
            Description = catalogItem.Description,
            Cost = GenerateCostDictionary(catalogItem),
            CustomData = catalogItem.CustomData,
            CurrencyBundle = GenerateCurrencyBundles(catalogItem)
        };

        // Without a Bundle, BundledItemIds keeps whatever default GameItem gives it.
        if (catalogItem.Bundle != null)
        {
            gameItem.BundledItemIds = catalogItem.Bundle.BundledItems;
        }

        return gameItem;
    }

    //Catalog contains virtual currency cost.
    //{\"VirtualCurrencyPrices\":{\"GD\":3}
    private Dictionary<Enums.CurrencyType, uint> GenerateCostDictionary(CatalogItem catalogItem)
    {
        // Items with no prices get an empty map, whereas GenerateCurrencyBundles returns null when
        // nothing is bundled.
        var prices = new Dictionary<Enums.CurrencyType, uint>();

        if(catalogItem.VirtualCurrencyPrices != null)
        {
            foreach (KeyValuePair<string, uint> pair in catalogItem.VirtualCurrencyPrices)
            {
                // Each currency code must be a CurrencyType member name, or Enum.Parse throws out
                // of the catalog callback and the success event is not raised.
                Enums.CurrencyType currency = (Enums.CurrencyType)System.Enum.Parse(typeof(Enums.CurrencyType), pair.Key);
                prices.Add(currency, pair.Value);
            }
        }

        return prices;
    }

    private Dictionary<Enums.CurrencyType, uint> GenerateCurrencyBundles(CatalogItem catalogItem)
    {
        if (catalogItem.Bundle != null && catalogItem.Bundle.BundledVirtualCurrencies != null)
        {
            //Example Bundle:{\"BundledItems\":[],\"BundledTables\":[],\"BundledVirtualCurrencies\":{\"GF\":1100}
            Dictionary<Enums.CurrencyType, uint> bundledCurrency = new Dictionary<Enums.CurrencyType, uint>();
            foreach (KeyValuePair<string, uint> pair in catalogItem.Bundle.BundledVirtualCurrencies)
            {
                Enums.CurrencyType currency = (Enums.CurrencyType)System.Enum.Parse(typeof(Enums.CurrencyType), pair.Key);
                bundledCurrency.Add(currency, pair.Value);
            }
            return bundledCurrency;
        }
        return null;
    }

    private List<string> GenerateBundledItemIdList(CatalogItem catalogItem)
    {
        if (catalogItem.Bundle != null && catalogItem.Bundle.BundledItems != null)
        {
            return catalogItem.Bundle.BundledItems;
        }
        return null;
    }

    /// <summary>
    /// Returns true if the customData field of the item shows a ReleaseVersion that is lower than or equal to the current game version. 
    /// </summary>
    private bool IncludeInCurrentVersion(CatalogItem catalogItem)
    {
        var customData = catalogItem.CustomData;
        var match = customData != null ? _releaseVersionRegex.Match(customData) : null;
        var releaseVersion = 0;
        var gameVersion = Snails.GameManager.PhotonNetworkGameVersionNumber;

        if(match != null && match.Success && match.Groups != null)
        {
            // TryParse leaves releaseVersion at 0 if the digits overflow an int, so such items are
            // included like untagged ones.
            int.TryParse(match.Groups[1].Value, out releaseVersion);
        }

        // With game version 10, an item tagged 12 is skipped, while one tagged 10 or left untagged
        // is kept.
        var shouldInclude = releaseVersion <= gameVersion;

        if (!shouldInclude)
        {
            UnityEngine.Debug.LogWarningFormat("Skipping catalog item {0} because the version {1} is higher than the game version {2}", catalogItem.ItemId, releaseVersion, Snails.GameManager.PhotonNetworkGameVersionNumber);
        }

        return shouldInclude;
    }

    private void HandleGetCatalogItemsError(PlayFabError error)
    {
        if (_fetchGameItemsFailed != null)
        {
            _fetchGameItemsFailed(error.ErrorMessage);
        }

        Utils.PlayFabLogger.LogPlayFabError(error);
    }
}
