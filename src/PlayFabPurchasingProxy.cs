using Chimera.Newtonsoft.Json.Linq;
using Constants;
using Data.Serializers;
using Labyrinth.Services;
using PlayFab;
using PlayFab.ClientModels;
using System.Linq;
using Utils;

/// <summary>
/// Sends virtual-currency purchases to PlayFab and reports the result per purchased item through
/// events.
/// </summary>
public class PlayFabPurchasingProxy : INetworkPurchasingProxy
{
    public PlayFabPurchasingProxy() { }

    #region Delegates/Events

    /// <summary>
    /// Event raised when the Purchase item succeeds
    /// </summary>
    public event System.Action<string, Enums.CurrencyType> PurchaseGameItemSucceeded
    {
        add { _purchaseGameItemSucceeded += value; }
        remove { _purchaseGameItemSucceeded -= value; }
    }
    private event System.Action<string, Enums.CurrencyType> _purchaseGameItemSucceeded;

    /// <summary>
    /// Event raised when the Purchase item fails
    /// </summary>
    public event System.Action<string> PurchaseGameItemFailed
    {
        add { _purchaseGameItemFailed += value; }
        remove { _purchaseGameItemFailed -= value; }
    }
    private event System.Action<string> _purchaseGameItemFailed;

    #endregion Delegates/Events

    /// <summary>
    /// Called when we purchase a game item from the Profile Manager.
    /// </summary>
    /// <param name="profile"></param>
    public void PurchaseGameItem(BaseProfile profile)
    {
        if (profile == null)
        {
            throw new System.ArgumentException("Attempted to purchase null game item");
        }

        // Takes the first entry of the Cost dictionary, so for an item with several currencies,
        // which one is charged depends on dictionary order. An empty Cost throws.
        Enums.CurrencyType currency = profile.Cost.Keys.First();
        // The cast turns the stored cost into an int price; PlayFab rejects the purchase if it
        // doesn't match the catalog price.
        int amount = (int)profile.Cost.Values.First();
        PurchaseGameItem(profile, currency, amount, string.Empty);
    }

    /// <summary>
    /// Purchase a game item.  This still uses PlayFab, but it uses validated parameters.
    /// </summary>
    /// <param name="profile"></param>
    /// <param name="type"></param>
    /// <param name="amount"></param>
    /// <param name="storeId"></param>
    public void PurchaseGameItem(BaseProfile profile, Enums.CurrencyType type, int amount, string storeId)
    {
        if (profile == null)
        {
            throw new System.ArgumentException("Attempted to purchase null game item");
        }

        PurchaseItemRequest request = new PurchaseItemRequest();
        request.ItemId = profile.GameItemId;
        // The enum name is sent as the currency code, so enum names must match the PlayFab
        // currency codes exactly.
        request.VirtualCurrency = type.ToString();
        request.Price = amount;
        request.CatalogVersion = profile.gameItem.CatalogName;

        //if there's a store id specified, attach it to the call - default PlayFab behavior is to not
        //run any cloudscript on the purchase call if the store id is false.
        if (!string.IsNullOrEmpty(storeId))
        {
            request.StoreId = storeId;
        }

        PlayFabClientAPI.PurchaseItem(request, HandlePurchaseItemSucceeded, HandlePurchaseItemFailed);
    }

    /// <summary>
    /// Called when we purchase a game item from the Profile Manager.
    /// </summary>
    /// <param name="gameItemId"></param>
    /// <param name="currency"></param>
    public void PurchaseGameItem(string gameItemId, Enums.CurrencyType currency)
    {
        BaseProfile p = ProfileManager.Instance.GetProfile<BaseProfile>(gameItemId);
        if (p != null)
        {
            // The item's price in the requested currency; PlayFab refuses a currency it isn't sold for.
            PurchaseGameItem(p, currency, (int)GameItemCostForCurrencyType(p.gameItem, currency), string.Empty);
        }
        else
        {
            UnityEngine.Debug.Log("Failed to Purchase Game Item. Game Item Not Found.");
            if (_purchaseGameItemFailed != null)
            {
                _purchaseGameItemFailed(ErrorCodeToErrorMessage(PlayFab.PlayFabErrorCode.ItemNotFound));
            }
        }
    }

    private uint GameItemCostForCurrencyType(GameItem gameItem, Enums.CurrencyType currency)
    {
        if (gameItem.Cost.ContainsKey(currency))
        {
            return gameItem.Cost[currency];
        }
        else
        {
            UnityEngine.Debug.LogWarning("No case for finding a cost for currency type " + currency.ToString() + ".  Please add one!");
            return 0;
        }
    }

    /// <summary>
    /// Called when the purchase api request succeeds
    /// </summary>
    private void HandlePurchaseItemSucceeded(PlayFab.ClientModels.PurchaseItemResult result)
    {
        // A purchase can return several item instances, and success is raised once for each.
        foreach (ItemInstance item in result.Items)
        {
            if (HasAdditionalCloudCode(item))
            {
                CloudCodeManager.RunCloudScriptSucceeded += HandleCloudCodeSucceeded;
                CloudCodeManager.RunCloudScriptFailed += HandleCloudCodeFailed;
                ExecuteAdditionalCloudCode(item);
            }
            else if (_purchaseGameItemSucceeded != null)
            {
                // UnitCurrency is parsed back into the enum; a code with no matching enum name
                // throws.
                Enums.CurrencyType currencyType = (Enums.CurrencyType)System.Enum.Parse(typeof(Enums.CurrencyType), item.UnitCurrency);
                _purchaseGameItemSucceeded(item.ItemId, currencyType);
            }    
        }
    }

    #region CloudCode Item Handling

    void ExecuteAdditionalCloudCode(ItemInstance item)
    {
    }

    private bool HasAdditionalCloudCode(ItemInstance item)
    {
        // Items from the "Armor" and "Champions" catalogs take the cloud-code path and raise no
        // purchase-success event here.
        return item.CatalogVersion == "Armor" || item.CatalogVersion == "Champions";
    }

    void HandleCloudCodeSucceeded(Enums.CloudCodeFunctionNames functionName, string results)
    {
        CloudCodeManager.RunCloudScriptFailed -= HandleCloudCodeFailed;
        CloudCodeManager.RunCloudScriptSucceeded -= HandleCloudCodeSucceeded;
    }

    void HandleCloudCodeFailed(string error)
    {
        CloudCodeManager.RunCloudScriptFailed -= HandleCloudCodeFailed;
        CloudCodeManager.RunCloudScriptSucceeded -= HandleCloudCodeSucceeded;
        UnityEngine.Debug.LogWarning(error);
    }

    #endregion CloudCode Item Handling

    /// <summary>
    /// Called when the purchase api request fails
    /// </summary>
    private void HandlePurchaseItemFailed(PlayFab.PlayFabError error)
    {
        if (_purchaseGameItemFailed != null)
        {
            _purchaseGameItemFailed(ErrorCodeToErrorMessage(error.Error));
        }

        PlayFabLogger.LogPlayFabError(error);
    }

    /// <summary>
    /// Only insufficient funds gets its own text; every other code maps to one generic retry
    /// message.
    /// </summary>
    private string ErrorCodeToErrorMessage(PlayFab.PlayFabErrorCode errorCode)
    {
        switch (errorCode)
        {
            case PlayFab.PlayFabErrorCode.InsufficientFunds:
                return "Insufficient funds";

            default:
                return "There was an issue with the purchase. Please try again.";
        }
    }
}
