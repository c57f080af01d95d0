using System;

/// <summary>
/// Purchases of game items with game currency; results come through the events.
/// </summary>
public interface INetworkPurchasingProxy
{
    /// <summary>
    /// The game item id bought and the currency paid.
    /// </summary>
    event Action<string, Enums.CurrencyType> PurchaseGameItemSucceeded;

    /// <summary>
    /// A message for the player.
    /// </summary>
    event Action<string> PurchaseGameItemFailed;

    void PurchaseGameItem(BaseProfile profile);
    void PurchaseGameItem(BaseProfile profile, Enums.CurrencyType type, int amount, string storeId);
    void PurchaseGameItem(string gameItemId, Enums.CurrencyType currency);
}
