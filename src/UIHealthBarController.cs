/*
 * Stores a health value and its fraction of the maximum, and draws them on a fill image and a text
 * label. SetHealth saves the values and calls FillBar, which subclasses may override; Init starts
 * the bar full.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Base of the HUD health bars: it keeps the shown health and percentage, and subclasses draw them.
/// </summary>
public abstract class UIHealthBarController : MonoBehaviour
{
	[SerializeField]
	protected Image _fillbar;

	[SerializeField]
	protected TextMeshProUGUI _healthValue;

	[SerializeField]
	protected Color _fullHealthColor = Color.green;

	[SerializeField]
	protected Color _noHealthColor = Color.red;

	protected float _current;
	protected float _max = 100f;
	protected float _healthPercent = 1f;

	private void Awake()
	{
		Init();
	}

	public void SetHealth(float current, float max)
	{
		_current = current;
		_max = max;
		// For example, 30 of 120 gives 0.25; above max clamps to 1, and a max of zero or less
		// gives 0.
		_healthPercent = max > 0f ? Mathf.Clamp01(current / max) : 0f;
		FillBar();
	}

	protected virtual void Init()
	{
		_fillbar.fillAmount = 1f;
		_fillbar.color = ColorFromCurrentHealth();
	}

	protected virtual void FillBar()
	{
		_fillbar.fillAmount = _healthPercent;
		_healthValue.text = _current.ToString("F0");
		_fillbar.color = ColorFromCurrentHealth();
	}

	protected Color ColorFromCurrentHealth()
	{
		// At 0.5 the colour is halfway between the two.
		return Color.Lerp(_noHealthColor, _fullHealthColor, _healthPercent);
	}
}
