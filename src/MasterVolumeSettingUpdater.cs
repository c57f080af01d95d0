/*
 * Keeps the global audio volume in step with the saved master volume setting by listening for
 * changes to that player pref while the object exists.
 */
using UnityEngine;
using Constants;

public class MasterVolumeSettingUpdater : MonoBehaviour
{
    private void Awake()
    {
        // The explicit cast gives the method group a concrete delegate type for AddListener.
        PlayerPrefsManager.AddListener(PlayerPrefConstants.GameSettings.MasterVolume.ToString(), (System.Action<float>)UpdateVolume);
    }

    private void OnDestroy()
    {
        PlayerPrefsManager.RemoveListener(PlayerPrefConstants.GameSettings.MasterVolume.ToString(), (System.Action<float>)UpdateVolume);
    }

    public void UpdateVolume(float volume)
    {
        AudioListener.volume = Mathf.Clamp01(volume);
    }
}
