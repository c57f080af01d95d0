using System;

/// <summary>
/// Static front for the shops' listings through the PlayFab store proxy.
/// </summary>
public static class StoreManager
{
    private static INetworkStoreProxy _storeProxy = new PlayFabStoreProxy();

    /// <summary>
    /// Raised with the store id and its listing; the proxy's event of the same meaning is spelled
    /// StoreFetchSucceded.
    /// </summary>
    public static event Action<string, StoreData> StoreFetchSucceeded
    {
        add { _storeProxy.StoreFetchSucceded += value; }
        remove { _storeProxy.StoreFetchSucceded -= value; }
    }

    /// <summary>
    /// Raised with the error message; the callers spell it StoreFetchFaield, the proxy
    /// StoreFetchFailed.
    /// </summary>
    public static event Action<string> StoreFetchFaield
    {
        add { _storeProxy.StoreFetchFailed += value; }
        remove { _storeProxy.StoreFetchFailed -= value; }
    }

    public static void FetchStore(string storeId)
    {
        _storeProxy.FetchStore(storeId);
    }
}
