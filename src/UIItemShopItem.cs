using System;
using UnityEngine;
using UnityEngine.UI;
using SkyVu.SkyVuEngine.Core;

/// <summary>
/// One slot in the item shop grid; the owning manager subscribes to Clicked and supplies the
/// profile.
/// </summary>
public class UIItemShopItem : MonoBehaviour
{
  [SerializeField]
  private Image _icon;
  [SerializeField]
  private CurrencyDisplay _currencyDisplay;
  [SerializeField]
  private Image _overlay;
  [SerializeField]
  private Button _button;
  [SerializeField]
  private TMPro.TextMeshProUGUI _titleText;

  private BaseProfile _profile;

  public event Action<BaseProfile> Clicked;

  void Awake()
  {
    _button.onClick.AddListener(OnClick);
  }

  void OnClick()
  {
    // Raises without a null check, so a click before any subscriber exists throws.
    Clicked(_profile);
  }

  public void Display(BaseProfile profile)
  {
    _profile = profile;
    _titleText.text = _profile.Name;
    _icon.sprite = profile.Icon;
    _currencyDisplay.UpdateCanAffordDisplay = true;
    _currencyDisplay.Set(profile.FirstCostType, profile.FirstCostAmount, false);
    // Owned items stay clickable but are covered by the sold-out overlay.
    if (UserInventoryManager.HasGameItem(profile))
      DisplaySoldOut();
    else
      DisplayAvailable();
  }

  /// <summary>
  /// Redraws the current profile so ownership and affordability follow inventory or currency
  /// changes; a slot the store has not filled yet waits for it.
  /// </summary>
  public void UpdateDisplay()
  {
    if (_profile != null)
      this.Display(_profile);
  }

  private void DisplayAvailable()
  {
    _overlay.gameObject.SetActive(false);
  }

  private void DisplaySoldOut()
  {
    _overlay.gameObject.SetActive(true);
  }
}
