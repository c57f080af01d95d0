using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Constants;
using SmtpServer;
using SmtpServer.Protocol;
using SmtpServer.Storage;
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
            GameObject menu = panel.gameObject;
            menu.Add<Utils.DontDestroyOnLoad>();
            panel.Set("_onOpenVerifiableGameObject", panel.gameObject).Set("_onCloseVerifiableGameObject", panel.gameObject);
            GameObject settings = panel.transform.Find("Container").gameObject;
            UIGameSettingsManager manager = panel.gameObject.Add<UIGameSettingsManager>();
            UIQualitySettingsController quality = panel.gameObject.Add<UIQualitySettingsController>();
            panel.gameObject.Add<MasterVolumeSettingUpdater>();
            panel.gameObject.Add<HighQualityToggleController>();

            var all = new List<UIGameSettingController>();
            GameObject highQuality = Obj("HighQuality", settings);
            Label(highQuality, "Label", "High quality");
            all.Add(highQuality.Add<UIToggleButton>().Set("_handle", Obj("Handle", highQuality).Add<RectTransform>()).gameObject
                .Add<UIGameSettingToggle>().Set("_settingKeyName", Setting.HighQualityToggle));
            UIGameSettingDropdown Dropdown(Setting key, int defaultValue)
            {
                TMP_Dropdown dropdown = Obj(key.ToString(), settings).Add<TMP_Dropdown>();
                UIGameSettingDropdown setting = dropdown.gameObject.Add<UIGameSettingDropdown>().Set("_settingKeyName", key).Set("_defaultValue", defaultValue);
                setting._dropdown = dropdown;
                all.Add(setting);
                return setting;
            }
            quality.Set("_resolutionDropdown", Dropdown(Setting.Resolution, 0)).Set("_fullScreenDropdown", Dropdown(Setting.Fullscreen, 1))
                .Set("_qualityDropdown", Dropdown(Setting.QualityLevel, 3));
            var options = new List<UIQualitySettingBase>();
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
            quality.Set("_qualitySettings", options);
            foreach ((Setting key, float defaultValue) in new[] { (Setting.MasterVolume, 1f), (Setting.MusicVolume, 0.5f), (Setting.SoundEffectsVolume, 1f) })
            {
                GameObject slider = Obj(key.ToString(), settings);
                slider.Add<Slider>();
                all.Add(slider.Add<UIGameSettingSlider>().Set("_settingKeyName", key).Set("_defaultValue", defaultValue)
                    .Set("_value", Label(slider, "Value", "")).Set("_displayMaxValue", 100f).Set("_showPercentDisplay", true));
            }

            Button(settings, "Save").onClick.AddListener(manager.Save);
            Button(settings, "Revert").onClick.AddListener(manager.ResetToSaved);
            Button restoreDefaults = Button(settings, "Defaults");
            restoreDefaults.onClick.AddListener(manager.ResetToDefault);
            Button leave = Button(settings, "LeaveMatch", "Leave match");
            leave.onClick.AddListener(manager.LeaveGame);
            leave.gameObject.SetActive(inMatch);
            GameObject apply = Obj("ApplyPopup", menu);
            Label(apply, "Question", "Apply the changed settings?");
            Button(apply, "Apply").onClick.AddListener(manager.Save);
            Button(apply, "Discard").onClick.AddListener(manager.ResetToSaved);
            manager.Set("_closeButtons", new[] { Button(settings, "Close") }).Set("_gameSettings", all.ToArray())
                .Set("_leaveMatchButton", leave.gameObject).Set("_toggledUI", panel).Set("_applyConfirmationPopup", apply);
            Button(main, "SettingsButton", "Settings").gameObject.Add<UIOpenSettingsButton>();

            ToggledUI controls = Panel<ToggledUI>(menu, "Controls", "Controls").Set("_hideOnEscape", true).Set("_closesOthersOnOpen", false);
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
            GameObject popup = Obj("Popup", parent);
            Label(popup, "Title", title);
            Button send = Button(popup, "Send");
            send.onClick.AddListener(MailServer.Start);
            GameObject confirmation = Obj("Confirmation", parent);
            Label(confirmation, "Thanks", "Thank you, your report was sent.");
            GameObject sending = Label(parent, "Sending", "Sending...").gameObject;
            popup.SetActive(false);
            confirmation.SetActive(false);
            sending.SetActive(false);
            return (popup, confirmation, sending, send);
        }
    }

    /// <summary>
    /// The SMTP stand-in the reports mail to: the SmtpServer package on 127.0.0.1, offering STARTTLS with the
    /// certificate that .ci/run makes and this machine trusts. Start points the reports' mail setting at it.
    /// </summary>
    public static class MailServer
    {
        public const string CertificatePath = "/usr/local/share/ca-certificates/snails-smtp.crt";
        public const string KeyPath = "/etc/ssl/private/snails-smtp.key";

        private static readonly ConcurrentQueue<string> _received = new ConcurrentQueue<string>();
        private static SmtpServer.SmtpServer _server;

        /// <summary>Each mail received so far, as its raw text.</summary>
        public static IReadOnlyList<string> Received => _received.ToList();

        public static void Start()
        {
            if (_server != null)
            {
                return;
            }
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            ISmtpServerOptions options = new SmtpServerOptionsBuilder().ServerName("127.0.0.1")
                .Endpoint(e => e.Endpoint(new IPEndPoint(IPAddress.Loopback, port)).IsSecure(false)
                    .Certificate(X509Certificate2.CreateFromPemFile(CertificatePath, KeyPath)))
                .Build();
            SmtpServer.ComponentModel.ServiceProvider services = new SmtpServer.ComponentModel.ServiceProvider();
            services.Add(new Store());
            _server = new SmtpServer.SmtpServer(options, services);
            _server.StartAsync(CancellationToken.None);
            // Ready once it accepts a connection.
            for (int i = 0; i < 200; i++)
            {
                try { new TcpClient("127.0.0.1", port).Dispose(); break; }
                catch (SocketException) { Thread.Sleep(10); }
            }
            ReportMail.SmtpHost = "127.0.0.1";
            ReportMail.SmtpPort = port;
            Console.WriteLine("SMTP stand-in listening on 127.0.0.1:" + port);
        }

        private sealed class Store : MessageStore
        {
            public override Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, System.Buffers.ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
            {
                string mail = Encoding.UTF8.GetString(System.Buffers.BuffersExtensions.ToArray(buffer));
                _received.Enqueue(mail);
                string subject = mail.Split('\n').FirstOrDefault(l => l.StartsWith("Subject:", StringComparison.Ordinal))?.Trim();
                Console.WriteLine("SMTP stand-in received a mail to " + string.Join(", ", transaction.To.Select(t => t.User + "@" + t.Host)) + ": " + subject);
                return Task.FromResult(SmtpResponse.Ok);
            }
        }
    }
}
