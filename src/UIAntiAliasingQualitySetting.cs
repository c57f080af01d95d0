using System.Collections.Generic;
using UnityEngine;

public class UIAntiAliasingQualitySetting : UIQualitySettingBase
{
    /// <summary>
    /// Antialiasing value cannot be 1x (and thus we don't need that option here),
    /// but if it was there would be an option with key 1 and value "1x"
    /// </summary>
    private List<KeyValuePair<int, string>> _antialiasingOptions = new List<KeyValuePair<int, string>>()
    {
        new KeyValuePair<int, string>(0, "Off"),
        new KeyValuePair<int, string>(2, "2x"),
        new KeyValuePair<int, string>(4, "4x"),
        new KeyValuePair<int, string>(8, "8x")
    };

    /// <summary>
    /// A sample count not in the list, such as 1 or 16, falls back to index 0 (Off).
    /// </summary>
    public override void UpdateToCurrentQualitySetting()
    {
        var value = 0;
        for (int i = 0; i < _antialiasingOptions.Count; i++)
        {
            if (_antialiasingOptions[i].Key == QualitySettings.antiAliasing)
            {
                value = i;
                break;
            }
        }
        _dropdown.SetValue(value);
    }

    /// <summary>
    /// Options appear in list order, so dropdown index i maps to _antialiasingOptions[i]. For
    /// example, index 2 is 4x.
    /// </summary>
    protected override void SetOptions()
    {
        var strList = new List<string>();
        foreach (var opt in _antialiasingOptions)
        {
            strList.Add(opt.Value);
        }

        _dropdown.SetOptions(strList);
    }

    /// <summary>
    /// updatedSetting is a list index, not a sample count, so index 3 sets 8 samples. It is applied
    /// only while quality is custom.
    /// </summary>
    protected override void UpdateSetting(int updatedSetting)
    {
        if (_qualitySettingsController.QualitySetToCustom)
        {
            QualitySettings.antiAliasing = _antialiasingOptions[updatedSetting].Key;
        }
    }
}
