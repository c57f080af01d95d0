using System;
using System.Collections.Generic;

/// <summary>
/// The player's inventory and currency balances on the backend; results come through the events.
/// </summary>
public interface INetworkInventoryProxy
{
    event Action<List<InventoryItem>> FetchInventorySucceeded;
    event Action<string> FetchInventoryFailed;

    /// <summary>
    /// Balances by currency code.
    /// </summary>
    event Action<Dictionary<string, int>> FetchCurrencySucceeded;

    event Action ConsumeItemSucceeded;
    event Action<string> ConsumeItemFailed;

    void FetchInventory();
    void ConsumeItem(string itemInstanceId, int usesToConsume = 1);
}
