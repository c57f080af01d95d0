/*
 * Vsync option for the quality menu: dropdown index 0 or 1 maps directly to
 * QualitySettings.vSyncCount and is applied only while the controller's quality preset is Custom.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIVsyncQualitySetting : UIQualitySettingBase
{
    private List<string> _vsyncOptions = new List<string>
    {
        "Off",
        "On"
    };

    public override void UpdateToCurrentQualitySetting()
    {
        _dropdown.SetValue(QualitySettings.vSyncCount);
    }

    protected override void SetOptions()
    {
        _dropdown.SetOptions(_vsyncOptions);
    }

    protected override void UpdateSetting(int updatedSetting)
    {
        if (_qualitySettingsController.QualitySetToCustom)
        {
            QualitySettings.vSyncCount = updatedSetting;
        }
    }
}
