/*
 * Keeps a sibling CurrencyDisplay showing the balance of one currency type. It shows the loaded
 * value once CurrencyManager is fully loaded, then follows each change event for that type.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Syncs any CurrencyDisplays with updated values.
/// </summary>
[RequireComponent(typeof(CurrencyDisplay))]
public class CurrencySync : MonoBehaviour
{
	[SerializeField]
	private CurrencyDisplay _display;

	[SerializeField]
	private Enums.CurrencyType _type;

	private void Reset()
	{
		_display = GetComponent<CurrencyDisplay>();
	}

    private void Awake()
    {
        // Subscribed in Awake, before the wait in Start ends, so changes made while loading still
        // reach the display.
        CurrencyManager.CurrencyChanged += OnCurrencyChanged;
    }

    private void OnDestroy()
    {
        CurrencyManager.CurrencyChanged -= OnCurrencyChanged;
    }

    private IEnumerator Start()
    {
        // Waits across frames until loading ends, so the first value shown is the real balance.
        yield return new WaitUntil(() => CurrencyManager.IsFullyLoaded);
        _display.Set(_type, CurrencyManager.GetCurrencyByType(_type));
    }

    private void OnCurrencyChanged(Enums.CurrencyType type, int newValue)
    {
        if (type != _type) return;

        _display.Set(type, newValue);
    }
}
