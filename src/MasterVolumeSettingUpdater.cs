using UnityEngine;

public class MasterVolumeSettingUpdater : MonoBehaviour
{
    /// <summary>
    /// Clamped to the 0 to 1 range, so 1.3 becomes 1 and -0.2 becomes 0.
    /// </summary>
    public void UpdateVolume(float volume)
    {
        AudioListener.volume = Mathf.Clamp01(volume);
    }
}
