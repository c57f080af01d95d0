/*
 * Slider-backed setting that shows its value as text remapped into a display range. It saves an
 * int for whole-number sliders and a float otherwise, and raises Updated on every change.
 */
using System;
using Constants;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Slider))]
public class UIGameSettingSlider : UIGameSettingController
{
    [SerializeField] private TextMeshProUGUI _value = default;
    /// <summary>
    /// Number of digits after the decimal point in the shown text, used as the F format precision.
    /// </summary>
    [SerializeField, Range(0, 4)] private int _decimalPlaces = default;
    [SerializeField] private float _defaultValue = default;
    [SerializeField] private float _displayMinValue = default;
    [SerializeField] private float _displayMaxValue = default;
	[SerializeField] private bool _showPercentDisplay = default;

    private event Action<float> _updated;
    public event Action<float> Updated
    {
        // A new subscriber is called at once with the slider's current value; this reads _slider,
        // so subscribe only after Init.
        add
        {
            _updated += value;
            _updated(_slider.value);
        }
        remove => _updated -= value;
    }

    private Slider _slider;

    public float Value => _slider.value;

    /// <summary>
    /// Overridden methods
    /// </summary>

    public override void Init()
    {
        _slider = GetComponent<Slider>();
        _slider.onValueChanged.AddListener(OnValueChanged);

        base.Init();
    }

    private void OnValueChanged(float value)
    {
        IsDirty = true;

        UpdateValueDisplay(value);

        if (_updated != null)
        {
            _updated(value);
        }
    }

    /// <summary>
    /// Maps the slider position into the display range. For example, a 0..1 slider with a 0..100
    /// display turns 0.25 into "25" with 0 decimal places or "25.0" with 1, plus "%" when enabled.
    /// </summary>
    private void UpdateValueDisplay(float value)
    {
        float percent = Mathf.InverseLerp(_slider.minValue, _slider.maxValue, value);
        float newDisplayValue = Mathf.Lerp(_displayMinValue, _displayMaxValue, percent);
        string displayText = newDisplayValue.ToString("F" + _decimalPlaces);

		if (_showPercentDisplay)
		{
			displayText += "%";
		}
		
        _value.text = displayText;
    }

    protected override void SaveValue(float value)
    {
        //our slider is in wholenumbers. We're going to have to save it as an int always.
        if (_slider.wholeNumbers)
        {
            // The cast truncates, and the int overload then saves the result under the same key.
            SaveValue((int)value);
        }
        else
        {
            base.SaveValue(value);
        }
    }

    public override void SetValueFromSave()
    {
        if (_slider.wholeNumbers)
        {
            // Reads the value back with the getter that matches how SaveValue stored it.
            _slider.value = PlayerPrefs.GetInt(_settingKeyName.ToString());
        }
        else
        {
            _slider.value = PlayerPrefs.GetFloat(_settingKeyName.ToString());
        }
    }

    public override void SetDefaultValue()
    {
        // Clamped so that a default outside the slider's range is set and saved as the nearest
        // bound; for example, 150 on a 0..100 slider becomes 100.
        float newValue = Mathf.Clamp(_defaultValue, _slider.minValue, _slider.maxValue);

        _slider.value = newValue;

        SaveValue();
    }

    public override void SaveValue()
    {
        SaveValue(_slider.value);

        IsDirty = false;
    }
}
