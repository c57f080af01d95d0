/*
 * Fetches shop contents from PlayFab and keeps the latest copy of each shop. FetchStores sends one
 * request per id in ItemShopConstants.ShopIds. Each response is turned into a StoreData of local
 * profiles, cached in _stores under its store id, and then announced through StoreFetchSucceded.
 * GetStore reads only that cache, so it returns null for a store whose fetch has not yet
 * succeeded. Failures are logged and reported with the PlayFab error message alone, without the
 * store id.
 */
using Constants;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using Utils;

public class PlayFabStoreProxy : INetworkStoreProxy
{
    /// <summary>
    /// Shop id count, read once in the constructor and used as the loop bound in FetchStores.
    /// </summary>
    int _numStores;

    Dictionary<string, StoreData> _stores = new Dictionary<string, StoreData>();

    #region Events and Delegates

    private event System.Action<string, StoreData> _storeFetchSucceeded;
    void RaiseStoreFetchSucceded(string storeId, StoreData storeData)
    {
        if (_storeFetchSucceeded != null)
        {
            _storeFetchSucceeded(storeId, storeData);
        }
    }

    private event System.Action<string> _storeFetchFailed;
    void RaiseStoreFetchFailed(string error)
    {
        if (_storeFetchFailed != null)
        {
            _storeFetchFailed(error);
        }
    }


    public event System.Action<string, StoreData> StoreFetchSucceded
    {
        add
        {
            _storeFetchSucceeded += value;
        }
        remove
        {
            _storeFetchSucceeded -= value;
        }
    }

    public event System.Action<string> StoreFetchFailed
    {
        add
        {
            _storeFetchFailed += value;
        }
        remove
        {
            _storeFetchFailed -= value;
        }
    }
    #endregion

    public PlayFabStoreProxy()
    {
        _numStores = ItemShopConstants.ShopIds.Length;
    }

    public void FetchStores()
    {
        for (int i = 0; i < _numStores; i++)
        {
            FetchStore(ItemShopConstants.ShopIds[i]);
        }
    }

    public void FetchStore(string storeId)
    {
        GetStoreItemsRequest request = new GetStoreItemsRequest();
        // Every store is requested against this one fixed catalog version, whatever the store id.
        request.CatalogVersion = "Items_Photon";
        request.StoreId = storeId;

        PlayFabClientAPI.GetStoreItems(request, OnStoreFetchSucceded, OnStoreFetchFailed);
    }

    public StoreData GetStore(string storeId)
    {
        StoreData store = null;
        // TryGetValue leaves store null when the id is absent, which gives the null return.
        _stores.TryGetValue(storeId, out store);

        return store;
    }

    private void OnStoreFetchSucceded(GetStoreItemsResult result)
    {
        List<BaseProfile> gameItems = new List<BaseProfile>();

        foreach (StoreItem item in result.Store)
        {
            // Items with no matching local profile are logged and dropped, so the cached list can
            // be shorter than the server's store.
            BaseProfile p = ProfileManager.Instance.GetUnknownProfile(item.ItemId);
            if (p == null)
            {
                UnityEngine.Debug.LogErrorFormat("Error loading store item ({0}) for store {1}", item.ItemId, result.StoreId);
                continue;
            }

            gameItems.Add(p);
        }

        StoreData store = new StoreData(result.StoreId, gameItems, result.MarketingData.DisplayName, result.MarketingData.Description);

        // A refetch replaces the cached StoreData, while callers that got the earlier instance
        // from GetStore keep that old object.
        if (_stores.ContainsKey(result.StoreId))
        {
            _stores[result.StoreId] = store;
        }
        else
        {
            _stores.Add(result.StoreId, store);
        }

        RaiseStoreFetchSucceded(result.StoreId, store);
    }

    private void OnStoreFetchFailed(PlayFabError error)
    {
        UnityEngine.Debug.LogWarning(error);
        RaiseStoreFetchFailed(error.ErrorMessage);
    }
}
