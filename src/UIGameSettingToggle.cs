/*
 * Stores a UIToggleButton's On state as a bool preference. Init subscribes to the button's Toggled
 * event to mark the setting dirty, then loads the saved value or applies and saves the default.
 */
using System;
using Constants;
using UnityEngine;

/// <summary>
/// Encapsulates all the save/load/init functionality for a setting that can be toggled on/off
/// </summary>
[RequireComponent(typeof(UIToggleButton))]
public class UIGameSettingToggle : UIGameSettingController
{
    [SerializeField] private bool _defaultValue = default;
    private UIToggleButton _toggleButton;

    /// <summary>
    /// Forwards subscriptions straight to the button, so subscribing before Init, while
    /// _toggleButton is still unset, fails.
    /// </summary>
    public event Action<bool> Toggled
    {
        add => _toggleButton.Toggled += value;
        remove => _toggleButton.Toggled -= value;
    }

    /// <summary>
    /// Overridden methods
    /// </summary>

    public override void Init()
    {
        _toggleButton = GetComponent<UIToggleButton>();
        _toggleButton.Toggled += OnToggle;

        base.Init();
    }

    private void OnToggle(bool on)
    {
        IsDirty = true;
    }

    public override void SetValueFromSave()
    {
        _toggleButton.On = PlayerPrefsManager.GetBool(_settingKeyName.ToString());
    }

    public override void SetDefaultValue()
    {
        _toggleButton.On = _defaultValue;
        SaveValue();
    }

    public override void SaveValue()
    {
        SaveValue(_toggleButton.On);
        IsDirty = false;
    }
}
