/*
 * Fills a fixed list of shop slots from one store fetched by id and keeps them current. Store
 * items map to slots by position. Inventory refreshes and failed purchases redraw every slot. A
 * successful purchase equips the bought item on the loadout, and slot clicks open the purchase
 * popup.
 */
using SkyVu.SkyVuEngine.Core;
using System.Collections.Generic;
using UnityEngine;

public class UIItemShopManager : MonoBehaviour
{
  [SerializeField]
  private string _storeId;
  [SerializeField]
  private UIPurchaseItemPopup _purchaseItemPopup;
  [SerializeField]
  private List<UIItemShopItem> _shopItems;
  /// <summary>
  /// Loadout object read once in Awake; purchased items are equipped on it.
  /// </summary>
  private ILoadout _loadout;

  public string StoreId
  {
    get
    {
      return _storeId;
    }
  }

  void Awake()
  {
    StoreManager.StoreFetchSucceeded += OnStoreFetchSucceeded;
    StoreManager.StoreFetchFaield += OnStoreFetchFailed;
    UserInventoryManager.FetchInventorySucceeded += UpdateStoreItems;
    PurchasingManager.PurchaseGameItemSucceeded += OnPurchaseSuccess;
    PurchasingManager.PurchaseGameItemFailed += OnPurchaseFailed;
    _loadout = EquipmentManager.Loadout;
  }

  void Start()
  {
    foreach (UIItemShopItem storeItem in _shopItems)
    {
      storeItem.Clicked += OnShopItemClicked;
    }
    StoreManager.FetchStore(_storeId);
  }

  void OnDestroy()
  {
    StoreManager.StoreFetchSucceeded -= OnStoreFetchSucceeded;
    StoreManager.StoreFetchFaield -= OnStoreFetchFailed;
    UserInventoryManager.FetchInventorySucceeded -= UpdateStoreItems;
    PurchasingManager.PurchaseGameItemSucceeded -= OnPurchaseSuccess;
    PurchasingManager.PurchaseGameItemFailed -= OnPurchaseFailed;
  }

  private void OnStoreFetchSucceeded(string storeId, StoreData storeData)
  {
    // Another store's items are not this shop's.
    if (storeId != _storeId) return;

    int index = 0;
    foreach (BaseProfile profile in storeData.Items)
    {
      // An item past the last slot, or aimed at a null slot, is logged and skipped; slots past the
      // last item keep whatever they showed.
      if (index < _shopItems.Count && _shopItems[index] != null)
      {
        _shopItems[index].Display(profile);
      }
      else
      { 
        Debug.LogError("Store Item to Shop Item Mismatch!!");
      }
      index++;
    }
  }

  private void OnStoreFetchFailed(string error)
  {}

  private void OnShopItemClicked(BaseProfile profile)
  {
    _purchaseItemPopup.Display(profile);
  }

  private void UpdateStoreItems()
  {
    foreach (UIItemShopItem shopItem in _shopItems)
    {
      shopItem.UpdateDisplay();
    }
  }

  private void OnPurchaseSuccess(string gameItemId, Enums.CurrencyType currencyType)
  {
    // Nothing ties the purchase to this store, so any successful purchase event equips its item;
    // TrySet also raises LoadoutChanged.
    BaseProfile purchasedProfile = ProfileManager.Instance.GetUnknownProfile(gameItemId);
    _loadout.TrySet(purchasedProfile);
  }

  private void OnPurchaseFailed(string error)
  {
    UpdateStoreItems();
  }
}
