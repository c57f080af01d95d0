/*
 * Builds the settings menu as a panel that survives scene loads. Every setting control goes into
 * one list that the settings manager saves, reverts or resets, and the graphics dropdowns are also
 * wired to the quality controller. The menu also gets an apply popup, a nested controls panel, and
 * the cursor lock and audio objects. Two report popups come from one shared helper, whose Send
 * button first starts a mail server and points the report mail settings at its port. The list is
 * handed to the manager only after every control has been added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Constants;
using Smtp.Headless;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;
using Setting = Constants.PlayerPrefConstants.GameSettings;

namespace Host
{
    internal static partial class Scenes
    {
        /// <summary>
        /// The settings menu (SettingsButton or the Clear key) with its graphics, audio and controls settings,
        /// the cursor lock, and the bug and cheater report popups (ReportBugButton, ReportPlayerButton).
        /// </summary>
        static partial void BuildSettings(GameObject main, GameObject popups, bool inMatch)
        {
            // The menu outlives its scene (a singleton whose later copies go), so it hears the next scene load.
            VerifiedKeyToggledUI panel = Panel<VerifiedKeyToggledUI>(null, "Settings", "Settings").Set("_buttonId", ObmeLorInput.Options.Clear);
            // The panel has no parent (null), so it is a root object, which lets DontDestroyOnLoad
            // keep it.
            GameObject menu = panel.gameObject;
            menu.Add<Utils.DontDestroyOnLoad>();
            // The panel's own object serves as both the open and the close verifiable object.
            panel.Set("_onOpenVerifiableGameObject", panel.gameObject).Set("_onCloseVerifiableGameObject", panel.gameObject);
            // Panel always names its inner object Container, so this lookup finds the one Panel
            // just built.
            GameObject settings = panel.transform.Find("Container").gameObject;
            UIGameSettingsManager manager = panel.gameObject.Add<UIGameSettingsManager>();
            UIQualitySettingsController quality = panel.gameObject.Add<UIQualitySettingsController>();
            panel.gameObject.Add<MasterVolumeSettingUpdater>();

            var all = new List<UIGameSettingController>();
            GameObject highQuality = Obj("HighQuality", settings);
            Label(highQuality, "Label", "High quality");
            // The toggle's handle is a child RectTransform. The same object also carries the
            // setting toggle bound to the high-quality key, and that setting joins the saved list.
            all.Add(highQuality.Add<UIToggleButton>().Set("_handle", Obj("Handle", highQuality).Add<RectTransform>()).gameObject
                .Add<UIGameSettingToggle>().Set("_settingKeyName", Setting.HighQualityToggle));
            // The switch and the level it sets are the mobile builds' quality setting; desktops set the quality by preset.
            GameObject highQualityLevel = Obj("HighQualityLevel", menu);
            // This object sits under the menu rather than the settings container, so
            // DisableForPlatform can switch it off on its own.
            highQualityLevel.Add<HighQualityToggleController>();
            // The loop adds four DisableForPlatform components, one for each pair of desktop
            // platform and target object.
            foreach (RuntimePlatform desktop in new[] { RuntimePlatform.WindowsPlayer, RuntimePlatform.OSXPlayer })
            {
                menu.AddComponent<DisableForPlatform>().Set("_platform", desktop).Set("_gameObject", highQuality);
                menu.AddComponent<DisableForPlatform>().Set("_platform", desktop).Set("_gameObject", highQualityLevel);
            }
            // Creates a dropdown named after its key inside the settings container and sets
            // _dropdown directly. It also adds the setting to the saved list, so each caller's
            // dropdown gets saved without further work.
            UIGameSettingDropdown Dropdown(Setting key, int defaultValue)
            {
                TMP_Dropdown dropdown = Obj(key.ToString(), settings).Add<TMP_Dropdown>();
                UIGameSettingDropdown setting = dropdown.gameObject.Add<UIGameSettingDropdown>().Set("_settingKeyName", key).Set("_defaultValue", defaultValue);
                setting._dropdown = dropdown;
                all.Add(setting);
                return setting;
            }
            // The defaults are 0 for resolution, 1 for fullscreen and 3 for quality, and each is
            // stored as the dropdown's _defaultValue.
            quality.Set("_resolutionDropdown", Dropdown(Setting.Resolution, 0)).Set("_fullScreenDropdown", Dropdown(Setting.Fullscreen, 1))
                .Set("_qualityDropdown", Dropdown(Setting.QualityLevel, 3));
            var options = new List<UIQualitySettingBase>();
            // Each option builds its dropdown with Dropdown, default 0, so it lands in the saved
            // list too. It then adds the typed quality setting on the same object, linked to that
            // dropdown and to the controller.
            void Option<T>(Setting key) where T : UIQualitySettingBase
            {
                UIGameSettingDropdown dropdown = Dropdown(key, 0);
                options.Add(dropdown.gameObject.Add<T>().Set("_settingKeyName", key).Set("_dropdown", dropdown).Set("_qualitySettingsController", quality));
            }
            Option<UIAnisotripicQualitySetting>(Setting.AnisotropicFiltering);
            Option<UIAntiAliasingQualitySetting>(Setting.AntiAliasing);
            Option<UIShadowQualitySetting>(Setting.ShadowResolution);
            Option<UITextureQualitySetting>(Setting.TextureQuality);
            Option<UIVsyncQualitySetting>(Setting.VSync);
            // This is set after all five Option calls, so the controller receives the full list.
            quality.Set("_qualitySettings", options);
            // Each volume key gets a slider with its own default: master 1, music 0.5, effects 1.
            // Each slider shows a value label with a display maximum of 100 and the percent
            // display on.
            foreach ((Setting key, float defaultValue) in new[] { (Setting.MasterVolume, 1f), (Setting.MusicVolume, 0.5f), (Setting.SoundEffectsVolume, 1f) })
            {
                GameObject slider = Obj(key.ToString(), settings);
                slider.Add<Slider>();
                all.Add(slider.Add<UIGameSettingSlider>().Set("_settingKeyName", key).Set("_defaultValue", defaultValue)
                    .Set("_value", Label(slider, "Value", "")).Set("_displayMaxValue", 100f).Set("_showPercentDisplay", true));
            }

            Button(settings, "Save").onClick.AddListener(manager.Save);
            Button(settings, "Revert").onClick.AddListener(manager.ResetToSaved);
            // The Defaults button is kept in a variable because the controls mapper reuses its
            // object.
            Button restoreDefaults = Button(settings, "Defaults");
            restoreDefaults.onClick.AddListener(manager.ResetToDefault);
            Button leave = Button(settings, "LeaveMatch", "Leave match");
            leave.onClick.AddListener(manager.LeaveGame);
            // The Leave match button is shown only in a match.
            leave.gameObject.SetActive(inMatch);
            // The apply popup's Apply button saves and its Discard button reverts, the same calls
            // that Save and Revert make.
            GameObject apply = Obj("ApplyPopup", menu);
            Label(apply, "Question", "Apply the changed settings?");
            Button(apply, "Apply").onClick.AddListener(manager.Save);
            Button(apply, "Discard").onClick.AddListener(manager.ResetToSaved);
            // all.ToArray() copies the list at this moment, so a setting added to the list after
            // this line would never reach the manager.
            manager.Set("_closeButtons", new[] { Button(settings, "Close") }).Set("_gameSettings", all.ToArray())
                .Set("_leaveMatchButton", leave.gameObject).Set("_toggledUI", panel).Set("_applyConfirmationPopup", apply);
            Button(main, "SettingsButton", "Settings").gameObject.Add<UIOpenSettingsButton>();

            // The controls panel is a child of the menu, so it persists with the menu. It does not
            // close other panels on open, so settings stays up behind it.
            ToggledUI controls = Panel<ToggledUI>(menu, "Controls", "Controls").Set("_hideOnEscape", true).Set("_closesOthersOnOpen", false);
            // The mapper shares the menu's Defaults button.
            Obj("ControlMapper", controls.transform.Find("Container").gameObject).Add<InputMapperController>().Set("_restoreDefaultsButton", restoreDefaults.gameObject);
            Button(settings, "ControlsButton", "Controls").gameObject.Add<OpenToggledUIButton>().Set("_toggledUI", controls);
            Obj("MouseLock").Add<MouseLockToggle>();
            Obj("AudioManager").Add<AudioManager>();

            GameObject bug = Obj("BugReport", popups);
            (GameObject popup, GameObject confirmation, GameObject sending, Button send) = ReportPopup(bug, "Describe the bug");
            bug.Add<UIBugReportPopup>().Set("_openPopupButton", Button(main, "ReportBugButton", "Report a bug")).Set("_popupDisplay", popup)
                .Set("_confirmationDisplay", confirmation).Set("_sendingOverlay", sending)
                .Set("_cancelButton", Button(popup, "Cancel")).Set("_sendButton", send).Set("_closeConfirmationButton", Button(confirmation, "Close"))
                .Set("_inputField", Obj("Description", popup).Add<InputField>());

            // The cheater popup reuses the bug popup's tuple variables, which now hold this
            // popup's parts.
            GameObject cheater = Obj("CheaterReport", popups);
            (popup, confirmation, sending, send) = ReportPopup(cheater, "Report a player");
            cheater.Add<UIHackerReportPopup>().Set("_openPopupButton", Button(main, "ReportPlayerButton", "Report a player")).Set("_popupDisplay", popup)
                .Set("_confirmationDisplay", confirmation).Set("_sendingOverlay", sending)
                .Set("_cancelButton", Button(popup, "Cancel")).Set("_sendButton", send).Set("_closeConfirmationButton", Button(confirmation, "Close"))
                .Set("_dropDownList", Obj("Player", popup).Add<TMP_Dropdown>())
                .Set("_otherNameInputField", Obj("OtherName", popup).Add<InputField>())
                .Set("_descInputField", Obj("Description", popup).Add<InputField>());
        }

        /// <summary>
        /// A report popup, its confirmation and its sending overlay, all hidden; its Send starts the SMTP stand-in first.
        /// </summary>
        private static (GameObject popup, GameObject confirmation, GameObject sending, Button send) ReportPopup(GameObject parent, string title)
        {
            // All three objects are parented to the caller's object, so the caller's popup
            // component can reach each of them.
            GameObject popup = Obj("Popup", parent);
            Label(popup, "Title", title);
            Button send = Button(popup, "Send");
            // This listener is added before the caller gets the Send button, so on a click it runs
            // ahead of any listener added later.
            send.onClick.AddListener(StartMailServer);
            GameObject confirmation = Obj("Confirmation", parent);
            Label(confirmation, "Thanks", "Thank you, your report was sent.");
            GameObject sending = Label(parent, "Sending", "Sending...").gameObject;
            // The popup, confirmation and sending overlay all start inactive.
            popup.SetActive(false);
            confirmation.SetActive(false);
            sending.SetActive(false);
            return (popup, confirmation, sending, send);
        }

        /// <summary>Starts the SMTP stand-in and points the reports' mail setting at it.</summary>
        private static void StartMailServer()
        {
            // MailServer.Start() returns the port, and that port is stored for the report mail.
            ReportMail.SmtpPort = MailServer.Start();
            ReportMail.SmtpHost = "127.0.0.1";
        }
    }
}
