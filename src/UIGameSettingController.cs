/*
 * Base for settings UI bound to one PlayerPrefs key named by _settingKeyName. Init loads the saved
 * value or applies the default, and subclasses implement loading, defaulting and saving their
 * control's value. IsDirty marks edits that are not yet saved.
 */
using Constants;
using UnityEngine;

public abstract class UIGameSettingController : MonoBehaviour
{
    //what this setting looks like in playerprefs
    [SerializeField] protected PlayerPrefConstants.GameSettings _settingKeyName = default;

    public bool IsDirty { get; internal set; }

    /// <summary>
    /// Initialize the setting by either loading the previous value or setting it to our default.
    /// </summary>
    public virtual void Init()
    {
        if (PlayerPrefs.HasKey(_settingKeyName.ToString()))
        {
            SetValueFromSave();
        }
        else
        {
            SetDefaultValue();
        }

        // Cleared last because loading or defaulting sets the control's value, which can make
        // subclass change handlers mark the setting dirty.
        IsDirty = false;
    }

    protected virtual void SaveValue(float newValue)
    {
        PlayerPrefsManager.SaveValue(_settingKeyName.ToString(), newValue);
    }
    protected virtual void SaveValue(int newValue)
    {
        PlayerPrefsManager.SaveValue(_settingKeyName.ToString(), newValue);
    }
    protected virtual void SaveValue(string newValue)
    {
        PlayerPrefsManager.SaveValue(_settingKeyName.ToString(), newValue);
    }
    protected virtual void SaveValue(bool newValue)
    {
        PlayerPrefsManager.SaveValue(_settingKeyName.ToString(), newValue);
    }

    public abstract void SetDefaultValue();
    public abstract void SetValueFromSave();
    public abstract void SaveValue();
}
