using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is a concrete class so we can set the _dropdown and _qualitySettingsController properties in the editor
/// </summary>
public class UITextureQualitySetting : UIQualitySettingBase
{
    private List<string> _textureOptions = new List<string>
    {
        "Full Resolution",
        "Half Resolution"
    };

    public override void UpdateToCurrentQualitySetting()
    {
        // masterTextureLimit 0 is full resolution and 1 is half, the same order as
        // _textureOptions; a higher value has no option.
        _dropdown.SetValue(QualitySettings.masterTextureLimit);
    }

    protected override void SetOptions()
    {
        _dropdown.SetOptions(_textureOptions);
    }

    protected override void UpdateSetting(int updatedSetting)
    {
        // Only writes under Custom, so preset refreshes leave Unity's value as it is.
        if (_qualitySettingsController.QualitySetToCustom)
        {
            QualitySettings.masterTextureLimit = updatedSetting;
        }
    }
}
