/*
 * Switches Unity's quality level between index 3 and index 0 whenever the stored high-quality
 * toggle preference changes.
 */
using UnityEngine;
using Constants;

public class HighQualityToggleController : MonoBehaviour
{
    private const int HIGH_QUALITY_LEVEL = 3;

    private void Awake()
    {
        PlayerPrefsManager.AddListener(PlayerPrefConstants.GameSettings.HighQualityToggle.ToString(), OnHighQualityToggleChanged);
    }

    private void OnDestroy()
    {
        PlayerPrefsManager.RemoveListener(PlayerPrefConstants.GameSettings.HighQualityToggle.ToString(), OnHighQualityToggleChanged);
    }

    private void OnHighQualityToggleChanged(bool isOn)
    {
        // Each branch calls SetQualityLevel only when the level differs; for example, true while
        // already on level 3 does nothing.
        if (isOn && QualitySettings.GetQualityLevel() != HIGH_QUALITY_LEVEL)
        {
            QualitySettings.SetQualityLevel(HIGH_QUALITY_LEVEL);
        }
        else if (!isOn && QualitySettings.GetQualityLevel() != 0)
        {
            QualitySettings.SetQualityLevel(0);
        }
    }
}
