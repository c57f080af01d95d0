/*
 * Popup for a Steam DLC kit showing its price, description and bundled items with type icons.
 * Buying only opens the kit's Steam store page. Closing clears the kit and destroys the item
 * tiles, so the next Display starts from an empty container.
 */
using SkyVu.SkyVuEngine.Core;
using UnityEngine;
using UnityEngine.UI;

public class UIPurchaseKitPopup : BasePopup
{
  [SerializeField]
  private TMPro.TextMeshProUGUI _cost;
  [SerializeField]
  private TMPro.TextMeshProUGUI _description;
  [SerializeField]
  private UIFeaturedDLCItem _dlcItemPrefab;
  [SerializeField]
  private Transform _dlcItemContainer;
  [SerializeField]
  private Button _buyButton;
  [SerializeField]
  private GameObject _overlay;

  private BundleProfile _kitBundle;

  protected override void Start()
  {
    base.Start();
    _buyButton.onClick.AddListener(OnBuyClick);
  }

  public void Display(BundleProfile kitProfile)
  {
    _kitBundle = kitProfile;
    _overlay.SetActive(false);
    // The kit name goes to the base popup's own Display.
    Display(_kitBundle.Name);
    // Same cents-to-dollars formatting as the featured tile: 1999 shows as $19.99.
    _cost.text = string.Format("${0:#.00}", _kitBundle.Cost[Enums.CurrencyType.RM] / 100f);
    _description.text = _kitBundle.Description;
    foreach (BaseProfile profile in _kitBundle.BundledItems)
    {
      var dlcItem = Instantiate<UIFeaturedDLCItem>(_dlcItemPrefab, _dlcItemContainer);
      dlcItem.Display(profile.Icon, profile.TypeIcon);
    }
  }

  private void OnBuyClick()
  {
    SteamAbstractionLayer.OpenSteamDLCStorePage(_kitBundle.DLCAppId);
  }

  protected override void OnCloseClick()
  {
    base.OnCloseClick();
    _kitBundle = null;
    _dlcItemContainer.DestroyChildren();
  }

}
