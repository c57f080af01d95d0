using System.Collections.Generic;
using System.Linq;
using Constants;
using UnityEngine;

/// <summary>
/// Manages all quality setting options
/// </summary>
public class UIQualitySettingsController : MonoBehaviour
{
    [SerializeField] private UIGameSettingDropdown _resolutionDropdown;
    [SerializeField] private UIGameSettingDropdown _fullScreenDropdown;
    [SerializeField] private UIGameSettingDropdown _qualityDropdown;
    [SerializeField] private List<UIQualitySettingBase> _qualitySettings;

    private List<string> _fullScreenOptions = new List<string>
    {
        "Off", "On"
    };

    //we knew we need to keep track of our custom quality index
    private int _customIndex;

    private bool _isFullscreen;
    private int _resWidth;
    private int _resHeight;

    //use a weird number in the case we'd set the default value as 0. If we get this weird number we know we need to use our default value
    private int _currentQualitySetting = int.MaxValue;

    public bool QualitySetToCustom => _currentQualitySetting == _customIndex;

    /// <summary>
    /// Awake runs before the settings menu's Start loads the dropdowns, so their options and
    /// listeners are in place by then. The saved preset is read first: the options' listeners fire
    /// at once, and apply a saved Custom mix only when they know it is Custom.
    /// </summary>
    private void Awake()
    {
        Init();
        _currentQualitySetting = PlayerPrefs.GetInt(PlayerPrefConstants.GameSettings.QualityLevel.ToString(), _currentQualitySetting);
        foreach (UIQualitySettingBase qualitySetting in _qualitySettings)
        {
            qualitySetting.Init();
        }
    }

    private void Start()
    {
        SubscribeToPlayerPrefs();
    }

    /// <summary>
    /// Initialize the popup and the different settings
    /// </summary>
    public void Init()
    {
        //get list of resolution options and convert it to a readable string list
        List<string> resolutionOptions = new List<string>();

        // Copied into a list because the sort below reorders in place; Screen.resolutions may list
        // the same size once per refresh rate.
        List<Resolution> resolutions = new List<Resolution>(Screen.resolutions);

        //sort resolutions so the biggest resolutions are at the top
        resolutions.Sort(ResolutionSort);

        foreach (var resolution in resolutions)
        {
            string resString = string.Format("{0} x {1}", resolution.width, resolution.height);

            // Sizes that differ only in refresh rate give the same text, so only the first of each
            // is kept.
            if (!resolutionOptions.Contains(resString))
            {
                resolutionOptions.Add(resString);
            }
        }

        // Set before the options so a first run with no saved value picks the top entry, the
        // largest resolution.
        _resolutionDropdown.DefaultValue = 0;
        _resolutionDropdown.SetOptions(resolutionOptions);

        _fullScreenDropdown.SetOptions(_fullScreenOptions);
        _fullScreenDropdown.ValueChanged += FullscreenOptionChanged;

        List<string> qualityOptions = QualitySettings.names.ToList();

        //add a custom option. This is where we put all the quality settings that don't have a specific quality preset
        qualityOptions.Add("Custom");

        // Custom is always the last entry, one past the highest preset index; with six presets it
        // is index 6.
        _customIndex = qualityOptions.Count - 1;

        _qualityDropdown.SetOptions(qualityOptions);
        _qualityDropdown.ValueChanged += QualityOptionChanged;
    }

    private int ResolutionSort(Resolution a, Resolution b)
    {
        //compare the widths first
        int widthCompare = b.width.CompareTo(a.width);

        if (widthCompare != 0)
        {
            return widthCompare;
        }
        else
        {
            //compare the heights
            return b.height.CompareTo(a.height);
        }
    }

    /// <summary>
    /// Subscribe to in-game settings changes so we can always make sure we're updated
    /// </summary>
    public void SubscribeToPlayerPrefs()
    {
        // Each key is passed as the enum's name, so these must match the names the dropdowns save
        // under.
        PlayerPrefsManager.AddListener(PlayerPrefConstants.GameSettings.QualityLevel.ToString(), UpdateQuality);
        PlayerPrefsManager.AddListener(PlayerPrefConstants.GameSettings.Resolution.ToString(), UpdateResolution);
        PlayerPrefsManager.AddListener(PlayerPrefConstants.GameSettings.Fullscreen.ToString(), UpdateFullscreen);
    }

    private void OnDestroy()
    {
        PlayerPrefsManager.RemoveListener(PlayerPrefConstants.GameSettings.QualityLevel.ToString(), UpdateQuality);
        PlayerPrefsManager.RemoveListener(PlayerPrefConstants.GameSettings.Resolution.ToString(), UpdateResolution);
        PlayerPrefsManager.RemoveListener(PlayerPrefConstants.GameSettings.Fullscreen.ToString(), UpdateFullscreen);
    }

    private void FullscreenOptionChanged(int newValue)
    {
        // Option 0 is "Off"; any other index means fullscreen.
        _isFullscreen = newValue != 0;
    }

    private void QualityOptionChanged(int newValue)
    {
        //update our current quality setting
        _currentQualitySetting = newValue;

        // Done before the level change so the option dropdowns lock or unlock even when the level
        // is already current.
        UpdateInteractableState();

        //update Unity's quality setting
        if (!QualitySetToCustom)
        {
            // Skipped when Unity already has this level, so its per-option values are not reset
            // for nothing.
            if (QualitySettings.GetQualityLevel() != newValue)
            {
                QualitySettings.SetQualityLevel(newValue);

                //update any quality setting we have to match what we actually set in Unity
                UpdateQualityDropdowns();
            }
        }
    }

    //if we change quality we need to update our interactability state
    private void UpdateInteractableState()
    {
        // Individual options can be edited only under Custom; a preset owns their values.
        if (QualitySetToCustom)
        {
            foreach (UIQualitySettingBase qualitySetting in _qualitySettings)
            {
                qualitySetting.SetInteractable(true);
            }
        }
        else
        {
            foreach (UIQualitySettingBase qualitySetting in _qualitySettings)
            {
                qualitySetting.SetInteractable(false);
            }
        }
    }

    private void UpdateQualityDropdowns()
    {
        foreach (UIQualitySettingBase qualitySetting in _qualitySettings)
        {
            qualitySetting.UpdateToCurrentQualitySetting();
        }
    }

    //everytime we update our resolution we update our internal resolution values as well so we can reference them later
    private void UpdateResolution(int updatedValue)
    {
        //This can happen if the user changed their resolution previously and it is no longer available. So we set the resolution to our defaults
        if (updatedValue >= _resolutionDropdown.DropDown.options.Count)
        {
            updatedValue = _resolutionDropdown.DefaultValue;
            PlayerPrefsManager.SaveValue(PlayerPrefConstants.GameSettings.Resolution.ToString(), updatedValue);
            return;
        }

        // Parses back the "W x H" text built in Init, so that format and this parsing must stay in
        // step.
        string newResolution = _resolutionDropdown.DropDown.options[updatedValue].text;

        // With "1920 x 1080" the width part is "1920 " and the height part " 1080"; the Trim
        // results are not assigned, so int.Parse gets the spaces as they are.
        string widthString = newResolution.Substring(0, newResolution.IndexOf('x'));
        widthString.Trim();

        _resWidth = int.Parse(widthString);

        string heightString = newResolution.Substring(newResolution.IndexOf('x') + 1);
        heightString.Trim();

        _resHeight = int.Parse(heightString);

        // Only the size is compared, so a change in fullscreen alone is handled in
        // UpdateFullscreen.
        if (Screen.currentResolution.width != _resWidth || Screen.currentResolution.height != _resHeight)
        {
            Screen.SetResolution(_resWidth, _resHeight, _isFullscreen);
        }
    }

    private void UpdateFullscreen(int updatedSetting)
    {
        _isFullscreen = updatedSetting != 0;

        if (Screen.fullScreen != _isFullscreen)
        {
            // Reuses the last parsed width and height; both are 0 until UpdateResolution has run.
            Screen.SetResolution(_resWidth, _resHeight, _isFullscreen);
        }
    }

    private void UpdateQuality(int updatedSetting)
    {
        // A value equal to the one already set through the dropdown is ignored, so the level is
        // not applied twice.
        if (updatedSetting != _currentQualitySetting)
        {
            //update our quality setting
            _currentQualitySetting = updatedSetting;

            //update Unity's quality level
            if (!QualitySetToCustom)
            {
                //better to do this work on the next frame, which is the default for SetQualityLevel
                QualitySettings.SetQualityLevel(updatedSetting, true);
            }

            // Runs after the level is queued, so under Custom the options unlock whether or not
            // Unity's level changed.
            UpdateInteractableState();
        }
    }

    private void Reset()
    {
        // Editor-only Reset fills the list from every setting below this object.
        _qualitySettings = this.gameObject.GetComponentsInChildren<UIQualitySettingBase>().ToList();
    }
}
