using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This is a concrete class so we can set the _dropdown and _qualitySettingsController properties in the editor
/// </summary>
public class UIShadowQualitySetting : UIQualitySettingBase
{
    public override void UpdateToCurrentQualitySetting()
    {
        // The ShadowResolution enum value is used as the option index, which holds only while the
        // options are the enum names in declaration order.
        _dropdown.SetValue((int)QualitySettings.shadowResolution);
    }

    protected override void SetOptions()
    {
        //grab out enum descriptions and use them as our options
        List<string> options = System.Enum.GetNames(typeof(ShadowResolution)).ToList<string>();

        _dropdown.SetOptions(options);
    }

    protected override void UpdateSetting(int updatedSetting)
    {
        // Under a preset, changes coming from UpdateToCurrentQualitySetting are not written back
        // into Unity.
        if (_qualitySettingsController.QualitySetToCustom)
        {
            QualitySettings.shadowResolution = (ShadowResolution)updatedSetting;
        }
    }
}
