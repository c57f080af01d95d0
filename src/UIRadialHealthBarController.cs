using UnityEngine;
using Snails;
using UnityEngine.UI;

/// <summary>
/// Health bar drawn on a radial image that covers only part of a full circle.
/// </summary>
public class UIRadialHealthBarController : UIHealthBarController
{
	[SerializeField]
	protected float _maxFillAmount = .2398f;

	/// <summary>
	/// We should initialize the widget through this method rather than using the constructor
	/// </summary>
	protected override void Init()
	{
		_fillbar.fillAmount = _maxFillAmount;
		_fillbar.color = ColorFromCurrentHealth();
	}

	protected override void FillBar()
	{
		// Scales health into the arc, e.g. 50% health gives 0.5 × 0.2398 ≈ 0.12.
		_fillbar.fillAmount = _healthPercent * _maxFillAmount;
		// Health shown as a whole number with no decimals.
		_healthValue.text = _current.ToString("F0");
		_fillbar.color = ColorFromCurrentHealth();
	}
}
