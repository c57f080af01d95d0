/*
 * Shows one Steam DLC kit as a featured tile: name, icon, real-money price, background, an icon
 * per bundled item, and an overlay when the kit is owned. Clicking opens the kit purchase popup.
 * Steam events close that popup or mark the kit as bought.
 */
using SkyVu.SkyVuEngine.Core;
using UnityEngine;
using UnityEngine.UI;

public class UIFeaturedDLC : MonoBehaviour
{
  [SerializeField]
  private Button _button;
  [SerializeField]
  private TMPro.TextMeshProUGUI _dlcName;
  [SerializeField]
  private TMPro.TextMeshProUGUI _cost;
  [SerializeField]
  private Image _icon;
  [SerializeField]
  private UIFeaturedDLCItem _dlcItemPrefab;
  [SerializeField]
  private Transform _dlcItemContainer;
  [SerializeField]
  private Image _background;

  [SerializeField]
  private UIPurchaseKitPopup _purchaseKitPopup;
  [SerializeField]
  private GameObject _overlay;
  [SerializeField]
  private DLCValidationOverlayPopup _dlcValidationOverlayPopup;

  private BundleProfile _featuredDLC;

  void Start()
  {
    _button.onClick.AddListener(OnClick);
    SteamAbstractionLayer.DLCPurchased += OnDLCPurchased;
    SteamAbstractionLayer.SteamOverlayStateChanged += OnSteamOverlayStateChanged;
    // The featured kit is the first Steam DLC bundle; its profile exists once the profiles have loaded.
    if (ProfileManager.Instance.HasPopulated)
      DisplayFeatured();
    else
      ProfileManager.Instance.LoadProfilesCompleted += DisplayFeatured;
  }

  private void DisplayFeatured()
  {
    // Unsubscribes itself, so the tile is built once whether this runs directly or from the
    // completion event.
    ProfileManager.Instance.LoadProfilesCompleted -= DisplayFeatured;
    Display(ProfileManager.Instance.GetProfile<BundleProfile>(Constants.PlayFabConstants.DLCBUNDLES[0]));
  }

  void OnDestroy()
  {
    ProfileManager.Instance.LoadProfilesCompleted -= DisplayFeatured;
    SteamAbstractionLayer.DLCPurchased -= OnDLCPurchased;
    SteamAbstractionLayer.SteamOverlayStateChanged -= OnSteamOverlayStateChanged;
  }

  public void Display(BundleProfile featuredDLC)
  {
    _featuredDLC = featuredDLC;
    _dlcName.text = _featuredDLC.Name;
    _icon.sprite = _featuredDLC.Icon;
    // Cost is in real-money cents: 499 formats as $4.99. The # digit drops a leading zero, so 50
    // prints as $.50.
    _cost.text = string.Format("${0:#.00}", _featuredDLC.Cost[Enums.CurrencyType.RM] / 100f);
    _background.color = _featuredDLC.BackgroundColor;
    // Item tiles are added without clearing the container, so each Display call appends another
    // set.
    foreach (BaseProfile profile in _featuredDLC.BundledItems)
    {
      var dlcItem = Instantiate<UIFeaturedDLCItem>(_dlcItemPrefab, _dlcItemContainer);
      dlcItem.Display(profile.Icon);
    }
    // The overlay covers the tile when the user already owns the kit.
    _overlay.SetActive(UserInventoryManager.HasGameItem(_featuredDLC.GameItemId));
  }

  private void OnSteamOverlayStateChanged(bool active)
  {
    if (!active)
      _purchaseKitPopup.Close();
  }

  private void OnDLCPurchased(BundleProfile dlcBundle)
  {
    if (_featuredDLC.GameItemId == dlcBundle.GameItemId)
    {
      _overlay.SetActive(true);
    }
    // The processing popup opens for any DLC purchase; the owned overlay shows only for the
    // featured kit.
    _dlcValidationOverlayPopup.Display("Processing purchase...");
  }

  private void OnClick()
  {
    _purchaseKitPopup.Display(_featuredDLC);
  }
}
