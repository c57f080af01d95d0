/*
 * Shared base for quality-setting dropdowns. Init fills the options, selects the engine's current
 * value, records it as the dropdown default and listens for saved changes to this setting's player
 * pref. Subclasses apply those changes in UpdateSetting.
 */
using Constants;
using UnityEngine;

public abstract class UIQualitySettingBase : MonoBehaviour
{
    [SerializeField]
    protected PlayerPrefConstants.GameSettings _settingKeyName;
    [SerializeField]
    protected UIGameSettingDropdown _dropdown = null;
    [SerializeField]
    protected UIQualitySettingsController _qualitySettingsController = null;

    public virtual void Init()
    {
        SetOptions();
        // With no saved value the dropdown starts at the engine's value, not at an option of its own.
        UpdateToCurrentQualitySetting();
        // Read back after the engine's value is selected, so the default matches the current
        // quality level.
        _dropdown.DefaultValue = _dropdown.DropDown.value;
        // Unity does not call Init itself; until some other code calls it, saved changes for this
        // key are not applied.
        PlayerPrefsManager.AddListener(_settingKeyName.ToString(), UpdateSetting);
    }

    public virtual void SetInteractable(bool isInteractable)
    {
        _dropdown.DropDown.interactable = isInteractable;
    }

    protected virtual void OnDestroy()
    {
        PlayerPrefsManager.RemoveListener(_settingKeyName.ToString(), UpdateSetting);
    }

    /// <summary>
    /// In the editor, Reset finds the dropdown below this object and the controller above it.
    /// </summary>
    private void Reset()
    {
        _dropdown = GetComponentInChildren<UIGameSettingDropdown>();
        _qualitySettingsController = GetComponentInParent<UIQualitySettingsController>();
    }

    protected abstract void SetOptions();
    protected abstract void UpdateSetting(int updatedSetting);
    public abstract void UpdateToCurrentQualitySetting();
}
