using System;

/// <summary>
/// Static front for buying game items with game currency through the PlayFab purchasing proxy.
/// </summary>
public static class PurchasingManager
{
    private static INetworkPurchasingProxy _purchasingProxy = new PlayFabPurchasingProxy();

    /// <summary>
    /// Raised once per item bought, with its game item id and the currency paid.
    /// </summary>
    public static event Action<string, Enums.CurrencyType> PurchaseGameItemSucceeded
    {
        add { _purchasingProxy.PurchaseGameItemSucceeded += value; }
        remove { _purchasingProxy.PurchaseGameItemSucceeded -= value; }
    }

    /// <summary>
    /// Raised with a message for the player when a purchase is refused.
    /// </summary>
    public static event Action<string> PurchaseGameItemFailed
    {
        add { _purchasingProxy.PurchaseGameItemFailed += value; }
        remove { _purchasingProxy.PurchaseGameItemFailed -= value; }
    }

    /// <summary>
    /// Buys the item at its first listed price.
    /// </summary>
    public static void PurchaseGameItem(BaseProfile profile)
    {
        _purchasingProxy.PurchaseGameItem(profile);
    }
}
