/*
 * Shows one shop item's details and buys it with in-game currency. Display fills and opens the
 * popup. The buy button starts a purchase and listens for its result only while it runs. Close
 * hides the popup and forgets the item. Opening, closing and a completed purchase each record an
 * analytics event.
 */
using SkyVu.SkyVuEngine.Core;
using UnityEngine;
using UnityEngine.UI;

public class UIPurchaseItemPopup : MonoBehaviour
{
  [SerializeField]
  protected TMPro.TextMeshProUGUI _titleText;
  [SerializeField]
  private Image _icon;
  [SerializeField]
  private Image _typeIcon;
  [SerializeField]
  private CurrencyDisplay _costDisplay;
  [SerializeField]
  private TMPro.TextMeshProUGUI _description;
  [SerializeField]
  private Button _buyButton;
  [SerializeField]
  private GameObject _overlay;
  [SerializeField]
  private Button[] _closeButtons;

  private BaseProfile _profile;

  void Awake()
  {
    _buyButton.onClick.AddListener(OnBuyClick);

    foreach (Button closeButton in _closeButtons)
    {
      closeButton.onClick.AddListener(Close);
    }
  }

  public void Display(BaseProfile profile)
  {
    _overlay.SetActive(false);
    _profile = profile;
    // The rarity label is wrapped in a rich-text color tag built from the rarity color's hex
    // string.
    _titleText.text = string.Format("{0} <color=#{1}>({2})</color>", _profile.Name, _profile.RarityColor.ToHexString(), _profile.Rarity);
    _icon.sprite = _profile.Icon;
    _typeIcon.sprite = profile.TypeIcon;
    _costDisplay.UpdateCanAffordDisplay = true;
    _costDisplay.Set(_profile.FirstCostType, _profile.FirstCostAmount, false);
    _description.text = _profile.Description;
    _buyButton.interactable = CurrencyManager.CanAfford(_profile);
    gameObject.SetActive(true);
    SkyVu.Common.Analytics.AnalyticsManager.RecordEvent(new SkyVu.Common.Analytics.Schemas.ShopItemDetailsOpenedEvent("shop", _profile.GameItemId));
  }

  private void OnBuyClick()
  {
    if (_profile == null || !CurrencyManager.CanAfford(_profile))
    {
      return;
    }
    _overlay.SetActive(true);
    _buyButton.interactable = false;
    // Handlers are added for this purchase only, and before the call, so a result reported during
    // PurchaseGameItem is still heard. The overlay and the disabled button block a second click
    // meanwhile.
    PurchasingManager.PurchaseGameItemSucceeded += OnPurchaseGameItemSucceeded;
    PurchasingManager.PurchaseGameItemFailed += OnPurchaseGameItemFailed;
    PurchasingManager.PurchaseGameItem(_profile);
  }

  private void OnPurchaseGameItemFailed(string error)
  {
    PurchasingManager.PurchaseGameItemSucceeded -= OnPurchaseGameItemSucceeded;
    PurchasingManager.PurchaseGameItemFailed -= OnPurchaseGameItemFailed;
    // Both handlers are removed so a later purchase made elsewhere does not reach this popup. The
    // button goes back to following current affordability.
    _buyButton.interactable = CurrencyManager.CanAfford(_profile);
    _overlay.SetActive(false);
  }

  private void OnPurchaseGameItemSucceeded(string gameItemId, Enums.CurrencyType currencyType)
  {
    PurchasingManager.PurchaseGameItemSucceeded -= OnPurchaseGameItemSucceeded;
    PurchasingManager.PurchaseGameItemFailed -= OnPurchaseGameItemFailed;
    // The profile is kept because Close clears _profile; this records the closed event before the
    // purchased one.
    BaseProfile purchasedProfile = _profile;
    Close();
    if (purchasedProfile != null)
      SkyVu.Common.Analytics.AnalyticsManager.RecordEvent(new SkyVu.Common.Analytics.Schemas.ShopItemPurchasedEvent("shop", purchasedProfile.GameItemId));
  }

  private void Close()
  {
    if (_profile != null)
      SkyVu.Common.Analytics.AnalyticsManager.RecordEvent(new SkyVu.Common.Analytics.Schemas.ShopItemDetailsClosedEvent("shop", _profile.GameItemId));
    _profile = null;
    gameObject.SetActive(false);
  }
}
