/*
 * Dropdown-backed setting stored as an int index. Init finds the TMP_Dropdown if it is unassigned,
 * listens for user changes, and loads or defaults the value. ValueChanged reports the index
 * whenever it is picked, set, loaded or defaulted.
 */
using System;
using Constants;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TMP_Dropdown))]
public class UIGameSettingDropdown : UIGameSettingController
{
    public TMP_Dropdown _dropdown;
    [SerializeField] private int _defaultValue;

    public TMP_Dropdown DropDown => _dropdown;
    public int DefaultValue
    {
        get { return _defaultValue; }
        set { _defaultValue = value; }
    }

    protected event Action<int> _valueChanged;
    public event Action<int> ValueChanged
    {
        add => _valueChanged += value;
        remove => _valueChanged -= value;
    }

    public override void Init()
    {
        if (_dropdown == null)
        {
            _dropdown = GetComponent<TMP_Dropdown>();
        }

        _dropdown.onValueChanged.AddListener(OnValueChanged);

        base.Init();
    }

    public void OnValueChanged(int newValue)
    {
        if (_valueChanged != null)
        {
            _valueChanged(newValue);
        }

        IsDirty = true;
    }

    /// <summary>
    /// Programmatic setter that assigns the index, notifies ValueChanged and marks the setting
    /// dirty, just as a user pick does.
    /// </summary>
    public void SetValue(int newValue)
    {
        _dropdown.value = newValue;

        if (_valueChanged != null)
        {
            _valueChanged(newValue);
        }

        IsDirty = true;
    }

    /// <summary>
    /// Can run before Init, so it looks up the dropdown itself; existing options are replaced, not
    /// appended to.
    /// </summary>
    public void SetOptions(List<string> options)
    {
        if (_dropdown == null)
        {
            _dropdown = GetComponent<TMP_Dropdown>();
        }

        _dropdown.ClearOptions();

        _dropdown.AddOptions(options);
    }

    /// <summary>
    /// Overridden methods
    /// </summary>
    public override void SetValueFromSave()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, but Init calls this only after HasKey
        // succeeds.
        _dropdown.value = PlayerPrefs.GetInt(_settingKeyName.ToString());

        if (_valueChanged != null)
        {
            _valueChanged(_dropdown.value);
        }
    }

    public override void SetDefaultValue()
    {
        _dropdown.value = _defaultValue;
        // Writes the default to PlayerPrefs at once, so the next Init takes the saved-value path.
        SaveValue();

        if (_valueChanged != null)
        {
            _valueChanged(_dropdown.value);
        }
    }

    public override void SaveValue()
    {
        SaveValue(_dropdown.value);
        IsDirty = false;
    }
}
