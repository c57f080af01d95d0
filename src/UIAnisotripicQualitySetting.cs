/*
 * Dropdown for the anisotropic filtering level. It lists the AnisotropicFiltering enum names and
 * maps each option index straight to an enum value.
 */
using System.Linq;
using UnityEngine;
public class UIAnisotripicQualitySetting : UIQualitySettingBase
{
    public override void UpdateToCurrentQualitySetting()
    {
        // Relies on the order of names from GetNames matching the enum's integer values.
        _dropdown.SetValue((int)QualitySettings.anisotropicFiltering);
    }

    protected override void SetOptions()
    {
        var enumOptions = System.Enum.GetNames(typeof(AnisotropicFiltering)).ToList();
        _dropdown.SetOptions(enumOptions);
    }

    protected override void UpdateSetting(int updatedSetting)
    {
        // Changes are applied only while quality is set to custom.
        if (_qualitySettingsController.QualitySetToCustom)
        {
            QualitySettings.anisotropicFiltering = (AnisotropicFiltering)updatedSetting;
        }
    }
}
