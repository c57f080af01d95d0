/*
 * Shows one currency amount with its icon. When UpdateCanAffordDisplay is on, it colors the amount
 * by whether the player can afford it, rechecking on each CurrencyManager.CurrencyChanged event
 * against the type and amount last passed to the public Set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyDisplay : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _currencyAmount = null;
    [SerializeField]
    private Image _currencyIcon = null;

    [SerializeField]
    private Color _canAffordColor = Color.black;
    [SerializeField]
    private Color _canNotAffordColor = Color.red;

    private bool _updateCanAffordDisplay;
    private Enums.CurrencyType _type;
    private int _amount;

    public bool UpdateCanAffordDisplay
    {
        set
        {
            // Repeated values are ignored, so the handler is not subscribed again or removed
            // needlessly.
            if (_updateCanAffordDisplay == value) return;

            _updateCanAffordDisplay = value;
            if (value)
            {
                // Removing before adding guards against a duplicate subscription of this handler.
                CurrencyManager.CurrencyChanged -= UpdateCanAfford;
                CurrencyManager.CurrencyChanged += UpdateCanAfford;
            }
            else
            {
                CurrencyManager.CurrencyChanged -= UpdateCanAfford;
            }
        }
    }

    private void OnDestroy()
    {
        CurrencyManager.CurrencyChanged -= UpdateCanAfford;
    }

    /// <summary>
    /// The event arguments are ignored and the stored _type and _amount are rechecked instead,
    /// since a change to any currency can alter affordability.
    /// </summary>
    private void UpdateCanAfford(Enums.CurrencyType updatedType, int updatedAmount)
    {
        _currencyAmount.color = CurrencyManager.CanAfford(_type, _amount) ? _canAffordColor : _canNotAffordColor;
    }

    private void Set(Enums.CurrencyType type, string amount, bool usePlus = false)
    {
        // If there's no image, we can skip this
        if (_currencyIcon != null)
        {
            _currencyIcon.sprite = CurrencyManager.GetCurrencyImage(type);
            _currencyIcon.gameObject.SetActive(true);
        }

        // With usePlus the text gets a "+ " prefix, so 50 shows as "+ 50".
        _currencyAmount.text = string.Format("{0}{1:n0}", usePlus ? "+ " : string.Empty, amount);
        _currencyAmount.gameObject.SetActive(true);
    }

    public void Set(Enums.CurrencyType type, int amount, bool usePlus = false)
    {
        _type = type;
        _amount = amount;

        // Applies the afford color at once instead of waiting for the next currency change.
        if (_updateCanAffordDisplay)
        {
            UpdateCanAfford(type, amount);
        }

        Set(type, amount.ToString(), usePlus);
    }

    public void Clear()
    {
        // Only the amount and icon are hidden; the stored type and amount remain for later afford
        // checks.
        _currencyAmount.gameObject.SetActive(false);
        if (_currencyIcon != null)
        {
            _currencyIcon.gameObject.SetActive(false);
        }
    }
}
