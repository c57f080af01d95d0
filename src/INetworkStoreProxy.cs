using System;

/// <summary>
/// The shops' listings on the backend; results come through the events.
/// </summary>
public interface INetworkStoreProxy
{
    /// <summary>
    /// The store id and its listing.
    /// </summary>
    event Action<string, StoreData> StoreFetchSucceded;
    event Action<string> StoreFetchFailed;

    void FetchStores();
    void FetchStore(string storeId);

    /// <summary>
    /// The last listing fetched for the store; null before one arrives.
    /// </summary>
    StoreData GetStore(string storeId);
}
