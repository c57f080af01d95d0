using System.Collections.Generic;
using Utils;

/// <summary>
/// Wraps the PlayFab inventory client calls and reports every result through events, so callers
/// subscribe before calling FetchInventory or ConsumeItem.
/// </summary>
public class PlayFabInventoryProxy : SelfInstantiatingSingleton<PlayFabInventoryProxy>, INetworkInventoryProxy
{
    public PlayFabInventoryProxy() { }

    #region Delegates/Events

    /// <summary>
    /// Event raised when the collection of inventory items has been fetched
    /// </summary>
    public event System.Action<List<InventoryItem>> FetchInventorySucceeded
    {
        add { _fetchInventorySucceeded += value; }
        remove { _fetchInventorySucceeded -= value; }
    }
    /// <summary>
    /// The public event forwards to this private backing field so the class can test for
    /// subscribers and raise it; an event with no subscribers is null and is skipped.
    /// </summary>
    private event System.Action<List<InventoryItem>> _fetchInventorySucceeded;
    void RaiseFetchInventorySucceeded(List<InventoryItem> inventory)
    {
        if (_fetchInventorySucceeded != null)
        {
            _fetchInventorySucceeded(inventory);
        }
    }

    /// <summary>
    /// Event raised when fetching the inventory fails
    /// </summary>
    public event System.Action<string> FetchInventoryFailed
    {
        add { _fetchInventoryFailed += value; }
        remove { _fetchInventoryFailed -= value; }
    }
    private event System.Action<string> _fetchInventoryFailed;

    /// <summary>
    /// Event raised when the virtual currency has been fetched.
    /// Key: Currency Type, Value: Amount
    /// </summary>
    public event System.Action<Dictionary<string, int>> FetchCurrencySucceeded
    {
        add { _fetchCurrencySucceeded += value; }
        remove { _fetchCurrencySucceeded -= value; }
    }
    private event System.Action<Dictionary<string, int>> _fetchCurrencySucceeded;
    void RaiseFetchCurrencySucceeded(Dictionary<string, int> currencies)
    {
        if (_fetchCurrencySucceeded != null)
        {
            _fetchCurrencySucceeded(currencies);
        }
    }

    /// <summary>
    /// Event raised when an item has been consumed;
    /// </summary>
    public event System.Action ConsumeItemSucceeded
    {
        add { _consumeItemSucceeded += value; }
        remove { _consumeItemSucceeded -= value; }
    }
    private event System.Action _consumeItemSucceeded;

    /// <summary>
    /// Event raised when consuming an item failed
    /// </summary>
    public event System.Action<string> ConsumeItemFailed
    {
        add { _consumeItemFailed += value; }
        remove { _consumeItemFailed -= value; }
    }
    private event System.Action<string> _consumeItemFailed;

    #endregion Delegates/Events

    #region Request apis

    /// <summary>
    /// Fire-and-forget: the result arrives later through FetchInventorySucceeded and
    /// FetchCurrencySucceeded, or through FetchInventoryFailed.
    /// </summary>
    public void FetchInventory()
    {
        PlayFab.ClientModels.GetUserInventoryRequest request = new PlayFab.ClientModels.GetUserInventoryRequest();
        PlayFab.PlayFabClientAPI.GetUserInventory(request, HandleFetchInventorySucceeded, HandleFetchInventoryFailed);
    }

    #endregion Request apis

    #region Request callbacks

    /// <summary>
    /// Called when the server successfully fetches a users Inventory
    /// </summary>
    private void HandleFetchInventorySucceeded(PlayFab.ClientModels.GetUserInventoryResult result)
    {
        // Each PlayFab item instance is wrapped in an InventoryItem, so subscribers never see
        // PlayFab model types.
        List<InventoryItem> inventory = new List<InventoryItem>();
        foreach (PlayFab.ClientModels.ItemInstance invItem in result.Inventory)
        {
            inventory.Add(new InventoryItem(invItem));
        }
        // Items are raised before currency, so a handler of the item event can't yet read the new
        // balances.
        RaiseFetchInventorySucceeded(inventory);

        // The PlayFab dictionary is passed on as is, keyed by currency code, so subscribers share
        // that instance.
        RaiseFetchCurrencySucceeded(result.VirtualCurrency);
    }

    /// <summary>
    /// Called when the server fails attempting to fetch a user's inventory
    /// </summary>
    private void HandleFetchInventoryFailed(PlayFab.PlayFabError error)
    {
        // The error is logged before subscribers are told, so it is recorded even if a handler
        // throws.
        PlayFabLogger.LogPlayFabError(error);

        if (_fetchInventoryFailed != null)
        {
            _fetchInventoryFailed(error.ErrorMessage);
        }
    }

    /// <summary>
    /// Consumes uses of the item instance with the given id
    /// </summary>
    public void ConsumeItem(string itemInstanceId, int usesToConsume = 1)
    {
        PlayFab.ClientModels.ConsumeItemRequest request = new PlayFab.ClientModels.ConsumeItemRequest();
        request.ItemInstanceId = itemInstanceId;
        // The default of one use covers a single consume; the server rejects the request if the
        // instance has fewer uses left.
        request.ConsumeCount = usesToConsume;

        PlayFab.PlayFabClientAPI.ConsumeItem(request, HandleConsumeItemSucceeded, HandleConsumeItemFailed);
    }

    /// <summary>
    /// Called when the consume item api request succeeds
    /// </summary>
    private void HandleConsumeItemSucceeded(PlayFab.ClientModels.ConsumeItemResult result)
    {
        if (_consumeItemSucceeded != null)
        {
            _consumeItemSucceeded();
        }
    }

    /// <summary>
    /// Called when the server fails the consume item api request
    /// </summary>
    private void HandleConsumeItemFailed(PlayFab.PlayFabError error)
    {
        PlayFabLogger.LogPlayFabError(error);

        if (_consumeItemFailed != null)
        {
            _consumeItemFailed(error.ErrorMessage);
        }
    }

    #endregion Request callbacks
}
