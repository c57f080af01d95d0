/*
 * Exercises the settings menu and the systems it feeds. This covers opening and closing by button
 * and by the Clear key, the unsaved-change prompt, Revert and Defaults, and graphics and volume
 * values as they reach Unity's Screen, QualitySettings and audio. It also covers cursor lock and
 * the bug and cheater report popups, which send mail through a headless SMTP server. Shown and
 * Caption read a panel's ToggledUI state and a dropdown's caption, looked up by object name. Tests
 * that check persistence run twice over one PlayerPrefs path.
 */
using System.Linq;
using Host;
using Smtp.Headless;
using Node.Headless;
using Photon.Headless;
using PlayFab.Headless;
using TMPro;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

namespace Snails.Tests
{
    public class SettingsTests
    {
        private static bool Shown(string panel) => Game.Object(panel).GetComponent<ToggledUI>().IsShown;

        private static string Caption(string dropdown) => Game.Object(dropdown).GetComponent<TMP_Dropdown>().captionText.text;

        [Fact]
        public void MenuOpensByButtonAndKeyAsksToApplyUnsavedChangesRevertsResetsAndSavesForTheNextRun()
        {
            string prefs = Game.TempPath("PlayerPrefs.json");
            Isolated.Run(path =>
            {
                Session session = Game.LogInToLobby("Slimey", path);
                session.Execute("click SettingsButton");
                Assert.True(Shown("Settings"));
                Assert.Equal("High", Caption("QualityLevel"));
                Assert.DoesNotContain("Leave match", session.Screen());
                // Clear closes the open menu, and the same key reopens it after a short wait.
                session.Execute("key Clear");
                Assert.False(Shown("Settings"));
                session.Wait(0.1f);
                session.Execute("key Clear");
                Assert.True(Shown("Settings"));

                // After an unsaved change, closing by button and then pressing the key leaves the
                // menu shown with the apply prompt.
                session.Execute("type QualityLevel Low");
                session.Execute("click Close");
                session.Execute("key Clear");
                Assert.True(Shown("Settings"));
                Assert.Contains("Apply the changed settings?", session.Screen());
                // Discard must close the menu and drop the change, so the caption is back to High.
                session.Execute("click Discard");
                Assert.False(Shown("Settings"));
                Assert.Equal("High", Caption("QualityLevel"));

                session.Execute("key Clear");
                session.Execute("type QualityLevel Low");
                // Revert returns to the saved value, High.
                session.Execute("click Revert");
                Assert.Equal("High", Caption("QualityLevel"));
                session.Execute("type QualityLevel Low");
                // Defaults also gives High, so High is the default quality.
                session.Execute("click Defaults");
                Assert.Equal("High", Caption("QualityLevel"));
                session.Execute("type QualityLevel Medium");
                session.Execute("click Save");
                session.Execute("click Close");
                Assert.False(Shown("Settings"));
                session.Execute("quit");
            }, prefs);
            Isolated.Run(path =>
            {
                Session session = Game.Start(path);
                session.WaitFor(() => SpawnManager.IsInstantiated && SpawnManager.Instance.LocalSnail != null);
                session.Execute("click SettingsButton");
                Assert.Equal("Medium", Caption("QualityLevel"));
                // The saved Medium choice is applied on start as quality level 2.
                Assert.Equal(2, QualitySettings.GetQualityLevel());
            }, prefs);
        }

        [Fact]
        public void LeaveMatchShowsInAMatchAndReturnsToTheLobby() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            session.Execute("click BattleButton");
            session.WaitFor(() => PhotonNetwork.inRoom && PhotonNetwork.room.Name.StartsWith("Game"));
            PhotonServer.Join("Rival");
            Assert.True(session.WaitFor(() => GameModeUIManager.IsInstantiated, 30f));
            session.Execute("click SettingsButton");
            session.Execute("click LeaveMatch");
            Assert.True(session.WaitFor(() => LobbyManager.IsInstantiated && SpawnManager.Instance.LocalSnail != null, 30f));
            // Back in the lobby, the LeaveMatch button is inactive again.
            Assert.False(Game.Object("LeaveMatch").activeSelf);
        });

        [Fact]
        public void GraphicsReachTheEngineAndHighQualitySetsTheLevel()
        {
            string prefs = Game.TempPath("PlayerPrefs.json");
            Isolated.Run(path =>
            {
                Session session = Game.LogInToLobby(playerPrefs: path);
                session.Execute("click SettingsButton");
                session.Execute("type Resolution 1280 x 720");
                session.Execute("type Fullscreen Off");
                session.Execute("type QualityLevel Custom");
                session.Execute("type AnisotropicFiltering ForceEnable");
                session.Execute("type AntiAliasing 4x");
                session.Execute("type ShadowResolution High");
                session.Execute("type TextureQuality Half Resolution");
                session.Execute("type VSync Off");
                session.Execute("click Save");
                // The chosen resolution and windowed mode must reach Screen as soon as the
                // settings are saved.
                Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
                // ForceEnable, 4x antialiasing and High shadows map straight across. Half
                // Resolution gives a masterTextureLimit of 1, and VSync Off gives a vSyncCount of
                // 0.
                Assert.Equal((AnisotropicFiltering.ForceEnable, 4, ShadowResolution.High, 1, 0), (QualitySettings.anisotropicFiltering,
                    QualitySettings.antiAliasing, QualitySettings.shadowResolution, QualitySettings.masterTextureLimit, QualitySettings.vSyncCount));
                // On this desktop run the high-quality switch is hidden.
                Assert.False(Game.Object("HighQuality").activeInHierarchy);
                session.Execute("quit");
            }, prefs);

            // The next run (on a phone, where the high-quality switch is the setting) starts with the saved Custom mix.
            Isolated.Run(path =>
            {
                // The platform is set before Game.Start so the settings come up in their phone
                // layout.
                Engine.Platform = RuntimePlatform.Android;
                Session session = Game.Start(path);
                session.WaitFor(() => SpawnManager.IsInstantiated && SpawnManager.Instance.LocalSnail != null);
                Assert.Equal((AnisotropicFiltering.ForceEnable, 4, ShadowResolution.High, 1, 0), (QualitySettings.anisotropicFiltering,
                    QualitySettings.antiAliasing, QualitySettings.shadowResolution, QualitySettings.masterTextureLimit, QualitySettings.vSyncCount));
                session.Execute("click SettingsButton");
                session.Execute("click HighQuality");
                session.Execute("click Save");
                // Turning the high-quality switch on sets level 3, and turning it off again sets
                // level 0.
                Assert.Equal(3, QualitySettings.GetQualityLevel());
                session.Execute("click HighQuality");
                session.Execute("click Save");
                Assert.Equal(0, QualitySettings.GetQualityLevel());
            }, prefs);
        }

        [Fact]
        public void VolumesReachAudioManagerAndTheListener() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            // Music starts at half volume before any setting is changed.
            Assert.Equal(0.5f, AudioManager.Instance.MusicVolume);
            session.Execute("click SettingsButton");
            session.Execute("type MusicVolume 0.2");
            session.Execute("type SoundEffectsVolume 0.4");
            session.Execute("type MasterVolume 0.6");
            session.Execute("click Save");
            // A master volume of 0.6 is shown as 60%.
            Assert.Contains("60%", session.Screen());
            Assert.Equal((0.2f, 0.4f, 0.6f), (AudioManager.Instance.MusicVolume, AudioManager.Instance.SoundEffectsVolume, AudioListener.volume));
            // Music and effects volumes must also reach the AudioSources the test finds under
            // these object names.
            Assert.Equal(new[] { 0.2f, 0.4f }, new[] { "_music", "_soundEffects" }
                .Select(s => Game.Object(s + "AudioSource").GetComponent<AudioSource>().volume));
        });

        [Fact]
        public void MutedEffectsStaySilentAndMusicPlaysAfterAFadeOut() => Isolated.Run(() =>
        {
            Session session = Game.Start();
            AudioManager audio = AudioManager.Instance;
            AudioSource effects = Game.Object("_soundEffectsAudioSource").GetComponent<AudioSource>(), music = Game.Object("_musicAudioSource").GetComponent<AudioSource>();
            // At 44100 Hz, the 4410-sample click lasts 0.1 s in mono, and each 441000-sample track
            // lasts 10 s in stereo.
            AudioClip click = AudioClip.Create("Click", 4410, 1, 44100, false), theme = AudioClip.Create("Theme", 441000, 2, 44100, false), battle = AudioClip.Create("Battle", 441000, 2, 44100, false);
            audio.Mute();
            audio.PlayAudioClip(click);
            // While muted, playing an effect leaves the effects source at volume 0.
            Assert.Equal(0f, effects.volume);
            audio.Unmute();

            audio.PlayMusic(theme);
            audio.FadeOutMusic(1f);
            session.Wait(0.5f);
            // The new track starts halfway through a one-second fade. It must then play at 0.5,
            // not at a faded level.
            audio.PlayMusic(battle);
            session.Wait(1f);
            Assert.Equal((battle, true, 0.5f), (music.clip, music.isPlaying, music.volume));
            audio.FadeOutMusic(1f);
            session.Wait(1.5f);
            // Here the fade has fully finished (1.5 s after a 1 s fade), and PlayMusic must still
            // start playback.
            audio.PlayMusic(battle);
            Assert.True(music.isPlaying);
        });

        [Fact]
        public void ControlMapperOpensWithItsPanelAndTheCursorLockFollowsPanelsAndTheReleaseKey() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            Rewired.UI.ControlMapper.ControlMapper mapper = GameManager.Instance.ControlMapper;
            session.Execute("click SettingsButton");
            // An open menu frees the cursor and blocks movement input.
            Assert.Equal((CursorLockMode.None, false), (Cursor.lockState, GameManager.AcceptMovementInput));
            session.Execute("click Close");
            Assert.Equal((CursorLockMode.Locked, true), (Cursor.lockState, GameManager.AcceptMovementInput));
            session.Execute("key ReleaseMouse");
            Assert.Equal((CursorLockMode.None, false), (Cursor.lockState, GameManager.AcceptMovementInput));
            // Movement input locks the cursor again.
            session.Execute("axis Horizontal 1");
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

            // The axis is zeroed so it does not relock the cursor while the menu opens.
            session.Execute("axis Horizontal 0");
            session.Execute("click SettingsButton");
            session.Execute("click ControlsButton");
            Assert.True(mapper.isOpen);
            // The settings Defaults button is hidden while the control mapper is open. Clear
            // closes the mapper and shows the button again.
            Assert.False(Game.Object("Defaults").activeSelf);
            session.Execute("key Clear");
            Assert.False(mapper.isOpen);
            Assert.True(Game.Object("Defaults").activeSelf);
        });

        [Fact]
        public void BugReportMailsTheTextWithTheLogAttachedAndAnEmptyOneAsksForADescription() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            session.Execute("click ReportBugButton");
            // Sending with an empty description must show a prompt and send no mail.
            session.Execute("click BugReport/Popup/Send");
            Assert.Contains("Please enter a description of the bug", session.Screen());
            Assert.Empty(MailServer.Received);

            session.Execute("type BugReport/Popup/Description My snail fell through the floor");
            session.Execute("click BugReport/Popup/Send");
            Assert.True(session.WaitFor(() => Game.Object("BugReport").transform.Find("Confirmation").gameObject.activeSelf, 10f));
            string mail = MailServer.Received.Single();
            // Removing the "=\r\n" quoted-printable soft line breaks rejoins text that the mail
            // encoding split across lines.
            Assert.Contains("My snail fell through the floor", mail.Replace("=\r\n", ""));
            // The log goes as a base64 attachment named log-<something>.txt.
            Assert.Matches("name=log-.*\\.txt\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment", mail);
            Assert.Contains("Thank you, your report was sent.", session.Screen());
        });

        [Fact]
        public void CheaterReportListsChatAndRoomPlayersLooksUpTheIdRunsReportHackerAndMails() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            string cheater = PlayFabTitle.CreatePlayer("Cheater");
            // This chat client subscribes to the general channel, so its name appears among the
            // reportable players.
            ChatServer.Connect<ChatMessage>("Chatter").Subscribe(new[] { "general" }, 0);
            // The cheater joins the player's current room, adding a room player to the list.
            PhotonServer.Join("Cheater", PhotonNetwork.room.Name);
            session.Wait(0.5f);

            session.Execute("click ReportPlayerButton");
            TMP_Dropdown players = Game.Object("CheaterReport").GetComponentInChildren<TMP_Dropdown>(true);
            // Chat users come first, then room players, then a fixed "Other" option.
            Assert.Equal(new[] { "Chatter", "Cheater", "Other" }, players.options.Select(o => o.text));
            session.Execute("type CheaterReport/Popup/Player Cheater");
            session.Execute("type CheaterReport/Popup/Description Flies over walls");
            session.Execute("click CheaterReport/Popup/Send");
            Assert.True(session.WaitFor(() => Game.Object("CheaterReport").transform.Find("Confirmation").gameObject.activeSelf, 10f));
            // The HackerReport record must carry the cheater's id, which was looked up from the
            // chosen name.
            Assert.Contains(PlayFabTitle.Records, r => r.Kind == "HackerReport" && r.Detail.Contains(cheater));
            Assert.Contains("Flies over walls", MailServer.Received.Single().Replace("=\r\n", ""));
        });
    }
}
