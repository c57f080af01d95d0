/*
 * Drives the game's login flow end to end through a headless session, covering the age gate,
 * account creation, name choice, the various sign-in buttons, account linking, config and
 * cloud-script results, settings persistence and the return-to-start popup. Tests that span two
 * runs hand the same PlayerPrefs path to both Isolated.Run calls, so the second run starts from
 * only what the first one saved. The first run of each such pair ends with a quit command before
 * the second begins. Results are read from screen text, manager flags and the records of the
 * headless PlayFab title. CreateAccount is the shared first-run step for email accounts.
 */
using Host;
using Photon.Headless;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Snails.Tests
{
    public class LoginTests
    {
        [Fact]
        public void FirstRunGoesThroughAgeGateAndNameToLobbyAndNextRunLogsInAlone()
        {
            // One prefs path serves both runs, so the name chosen in the first run is still there
            // when the second run starts.
            string prefs = Game.TempPath("PlayerPrefs.json");
            // Isolated.Run passes its second argument into the lambda as path.
            Isolated.Run(path =>
            {
                Session session = Game.LogInToLobby("Slimey", path);
                Assert.Equal("Lobby", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Contains("Slimey", session.Screen());
                Assert.Contains("Welcome to the arena!", session.Screen());
                session.Execute("quit");
            }, prefs);
            Isolated.Run(path =>
            {
                Session session = Game.Start(path);
                // The second run types nothing, yet it must still reach a spawned local snail with
                // the saved name on screen.
                Assert.True(session.WaitFor(() => SpawnManager.IsInstantiated && SpawnManager.Instance.LocalSnail != null));
                Assert.Contains("Slimey", session.Screen());
            }, prefs);
        }

        [Fact]
        public void YearPickerSnapsToTheDraggedYearAndUnderThirteenIsBlocked() => Isolated.Run(() =>
        {
            Session session = Game.Start();
            session.Wait(2f);
            // The drag is fed straight into the picker's own begin, drag and end handlers, all
            // sharing one PointerEventData.
            GameObject picker = Game.Object("YearPicker");
            // A fling down by about 20 pages from 2000, slowing at the end.
            var data = new PointerEventData(EventSystem.current);
            foreach (IBeginDragHandler h in picker.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
            // The two deltas add up to 795 units, which at 40 units per page is about 19.9 pages.
            // The small final step is the slowing, and a Frame after each step lets the snap
            // component measure the motion.
            foreach (float dy in new[] { -790f, -5f })
            {
                data.delta = new Vector2(0f, dy);
                foreach (IDragHandler h in picker.GetComponents<IDragHandler>()) h.OnDrag(data);
                session.Frame();
            }
            foreach (IEndDragHandler h in picker.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
            session.Wait(2f);

            // It coasts on, then settles exactly on a page: the year shown there is the one chosen.
            VerticalScrollSnap snap = picker.GetComponent<VerticalScrollSnap>();
            float y = picker.GetComponent<UnityEngine.UI.ScrollRect>().content.localPosition.y;
            // The existing comment says the drag starts from 2000, and year = 1900 + page, so the
            // start is page 100. About 20 dragged pages plus the coasting should land between
            // pages 120 and 130.
            Assert.InRange(snap.CurrentPage, 120, 130);
            // Pages sit 40 units apart and the content moves down as the index grows, so page 125
            // must rest at y = -5000, within half a unit.
            Assert.Equal(-40f * snap.CurrentPage, y, 0.5f);
            TextMeshProUGUI year = snap.ChildObjects[snap.CurrentPage].GetComponentInChildren<TextMeshProUGUI>();
            // Only the selected page's label is expected to turn yellow, and its text must match
            // the page index.
            Assert.Equal(Color.yellow, year.color);
            Assert.Equal((1900 + snap.CurrentPage).ToString(), year.text);
            // Pages 120 to 130 are the years 2020 to 2030. The test name counts these as under
            // thirteen, so OK must show the block message and never reach the terms text.
            session.Execute("click OK");
            Assert.Contains("too young", session.Screen());
            Assert.DoesNotContain("terms of service", session.Screen());
        });

        [Fact]
        public void CreatedAccountLogsInByUsernameAfterAWrongPasswordAndRetry()
        {
            string prefs = Game.TempPath("PlayerPrefs.json");
            Isolated.Run(path =>
            {
                // Passing a username makes CreateAccount fill the Username field, which the second
                // run then signs in with.
                Session session = CreateAccount(path, "Shelly");
                Assert.Contains("Choose your name", session.Screen());
                session.Execute("type DisplayName Shelly");
                session.Execute("click SubmitName");
                Assert.True(session.WaitFor(() => LobbyManager.IsInstantiated));
                session.Execute("quit");
            }, prefs);
            Isolated.Run(path =>
            {
                Session session = Game.Start(path);
                session.Wait(1f);
                session.Execute("type Username Shelly");
                // This password differs from the one CreateAccount typed, so this first attempt
                // must fail.
                session.Execute("type Password fastandloose");
                session.Execute("click UsernameLogin");
                session.Wait(1f);
                Assert.Contains("Login failed", session.Screen());

                // Retry must clear the failure message before the correct password is tried.
                session.Execute("click Retry");
                Assert.DoesNotContain("Login failed", session.Screen());
                session.Execute("type Password slowandsteady");
                session.Execute("click UsernameLogin");
                Assert.True(session.WaitFor(() => LobbyManager.IsInstantiated));
            }, prefs);
        }

        [Fact]
        public void AccountPopupSignsInByEmailSteamAndFacebook()
        {
            string prefs = Game.TempPath("PlayerPrefs.json");
            Isolated.Run(path =>
            {
                // A null username skips the Username field, so this account is created with email
                // and password only.
                CreateAccount(path, null).Execute("quit");
            }, prefs);
            // Each later run opens the account popup (the last login was not by device).
            foreach (string button in new[] { "EmailLogin", "SteamLogin", "FacebookLogin" })
            {
                // Isolated.Run carries a single string, so the prefs path and the button name are
                // joined with '|' here and split apart again inside the run.
                Isolated.Run(pathAndButton =>
                {
                    string[] args = pathAndButton.Split('|');
                    Session session = Game.Start(args[0]);
                    session.Wait(1f);
                    session.Execute("type Email shelly@example.com");
                    session.Execute("type Password slowandsteady");
                    session.Execute("click " + args[1]);
                    session.Wait(1f);
                    Assert.Contains("Choose your name", session.Screen());
                    // Comparing the two booleans checks both directions: the Steam path must show
                    // "SteamSnail", and the other two must not.
                    Assert.Equal(args[1] == "SteamLogin", session.Screen().Contains("SteamSnail"));
                    session.Execute("quit");
                }, prefs + "|" + button);
            }
        }

        [Fact]
        public void DeviceUnlinksAndLinksEmailLinksAndRecoveryMailGoesOnlyToAKnownAddress() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            var events = new System.Collections.Generic.List<string>();
            LoginManager.UnlinkSeamlessAccountSucceeded += () => events.Add("unlinked");
            LoginManager.UnlinkSeamlessAccountFailed += e => events.Add("unlink failed");
            LoginManager.LinkSeamlessAcountSucceeded += () => events.Add("linked");
            LoginManager.AddUsernamePasswordSucceeded += () => events.Add("email linked");
            LoginManager.SendAccountRecoveryEmailSucceeded += () => events.Add("mail sent");
            LoginManager.SendAccountRecoveryEmailFailed += e => events.Add("no mail");
            // The calls run in this order with a half-second wait after each, so every callback
            // lands before the next call. The expected list then shows that a second unlink fails,
            // relinking works, and recovery mail goes only to the linked address.
            foreach (System.Action call in new System.Action[] { LoginManager.UnlinkSeamlessAccount, LoginManager.UnlinkSeamlessAccount,
                LoginManager.LinkSeamlessAccount, () => LoginManager.LinkEmailAccount("slimey@example.com", "slowandsteady"),
                () => LoginManager.SendAccountRecoveryEmail("slimey@example.com"), () => LoginManager.SendAccountRecoveryEmail("nobody@example.com") })
            {
                call();
                session.Wait(0.5f);
            }
            Assert.Equal(new[] { "unlinked", "unlink failed", "linked", "email linked", "mail sent", "no mail" }, events);
            Assert.True(UserManager.CurrentUser.HasUniversalAccount);
            // Exactly one recovery-email record may exist, which is the one for the known address.
            Assert.Single(PlayFab.Headless.PlayFabTitle.Records, r => r.Kind == "AccountRecoveryEmail");
        });

        [Fact]
        public void ConfigServerTimeEventsAndCloudScriptResultsAndTheNextLoginsStatistics()
        {
            string prefs = Game.TempPath("PlayerPrefs.json");
            Isolated.Run(path =>
            {
                // A match length with a decimal point, read on a device whose culture writes a comma.
                string title = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), "title.json");
                // A copy of the title data has its "300" value changed to "300.5". DataPath is
                // pointed at the copy before login, so the config is loaded from it.
                System.IO.File.WriteAllText(title, System.IO.File.ReadAllText(PlayFab.Headless.PlayFabTitle.DataPath).Replace("\"300\"", "\"300.5\""));
                PlayFab.Headless.PlayFabTitle.DataPath = title;
                Session session = Game.LogInToLobby("Slimey", path);
                Assert.Equal(8, ConfigDataManager.GetConfigDataInt(Enums.ConfigDataKeys.lobbyMaxPlayers));
                var culture = System.Globalization.CultureInfo.CurrentCulture;
                // German formatting writes the decimal as a comma, so a culture-bound parse would
                // not give back 300.5. The finally block restores the culture so the later asserts
                // are not affected.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try { Assert.Equal(300.5f, ConfigDataManager.GetConfigDataFloat(Enums.ConfigDataKeys.roomMatchLength)); }
                finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
                Assert.False(ConfigDataManager.GetConfigDataBool(Enums.ConfigDataKeys.tracersLocalOnly));
                Assert.Contains(PlayFab.Headless.PlayFabTitle.Records, r => r.Kind == "PlayerEvent" && r.Detail.Contains("player_joined_lobby"));

                var results = new System.Collections.Generic.List<string>();
                // This static event gathers every cloud-script result as "name result".
                CloudCodeManager.RunCloudScriptSucceeded += (name, result) => results.Add(name + " " + result);
                TimeManager.Instance.UpdateRealtimeFromServer();
                // The report carries 3 kills and 1 death. The second run checks that these reach
                // the player's statistics.
                CloudCodeManager.RunCloudScript(Enums.CloudCodeFunctionNames.MatchEndReport, new GameDataRequest<string>("{\"kills\":3,\"deaths\":1,\"matchId\":\"m1\"}"));
                session.Wait(0.5f);
                Assert.Contains(results, r => r.StartsWith("GetServerTime") && r.Contains("currentTime"));
                Assert.Contains(results, r => r.StartsWith("MatchEndReport") && r.Contains("\"totalKills\": 3"));
                // Server time must agree with the local UTC clock to within five seconds either
                // way.
                Assert.InRange((TimeManager.Instance.CurrentTime() - System.DateTime.UtcNow).TotalSeconds, -5, 5);
                // The weekly countdown ends at the next week's start, a Monday at midnight.
                System.DateTime weekEnd = TimeManager.Instance.CurrentTime() + TimeManager.Instance.GetTimeUntilNextWeek();
                Assert.Equal((System.DayOfWeek.Monday, System.TimeSpan.Zero), (weekEnd.DayOfWeek, weekEnd.TimeOfDay));
                // A function that runs without error and returns no value is still a success.
                var proxy = new PlayFabCloudCodeProxy();
                proxy.RunCloudScriptSucceeded += (name, result) => results.Add(name + " returned " + (result ?? "nothing"));
                // The private success handler is called directly with only FunctionName set, so
                // FunctionResult keeps its default of null. This tests the empty-result case
                // without a server call.
                typeof(PlayFabCloudCodeProxy).GetMethod("HandleRunCloudScriptSucceeded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(proxy, new object[] { new PlayFab.ClientModels.ExecuteCloudScriptResult { FunctionName = "SendEmptyLobbyNotification" } });
                Assert.Contains("SendEmptyLobbyNotification returned nothing", results);
                session.Execute("quit");
            }, prefs);
            Isolated.Run(path =>
            {
                Session session = Game.Start(path);
                // A fresh start over the same prefs must load the totals from the earlier match
                // report: 3 kills and 1 death.
                Assert.True(session.WaitFor(() => UserStatisticsManager.GetUserStat(Enums.UserStat.totalKills) == 3));
                Assert.Equal(1, UserStatisticsManager.GetUserStat(Enums.UserStat.totalDeaths));
                Assert.Equal(3, PlayerInfoManager.Instance.LocalPlayerStats.TotalKills);
            }, prefs);
        }

        [Fact]
        public void SettingsListenersPlayTimeAndThePlayerRegistryKeepToTheirPlayers()
        {
            string prefs = Game.TempPath("PlayerPrefs.json");
            Isolated.Run(path =>
            {
                Session session = Game.LogInToLobby("Slimey", path);
                // The Clear key toggles the settings menu, as SettingsTests shows.
                session.Execute("key Clear");
                session.Execute("type Fullscreen Off");
                session.Execute("click Save");
                Assert.False(Screen.fullScreen);
                // A second client joins and spawns its own snail. The returned view id is used to
                // find it again.
                int rivalSnail = PhotonServer.Join("Rival").Instantiate("Snail", Vector3.zero, Quaternion.identity);
                session.Wait(1f);
                // IdManager must map each PhotonPlayer to that player's own SnailController, both
                // for the local player and for the rival.
                Assert.Same(SpawnManager.Instance.LocalSnail.GetComponent<SnailController>(), IdManager.GetPlayer(PhotonNetwork.player));
                Assert.Same(PhotonView.Find(rivalSnail).GetComponent<SnailController>(), IdManager.GetPlayer(PhotonNetwork.otherPlayers[0]));
                // A full minute of play passes so the play-time total shows up in the next run.
                session.Wait(60f);
                session.Execute("quit");
            }, prefs);
            Isolated.Run(path =>
            {
                Game.Start(path);
                // A full minute, then the part minute added at quit.
                Assert.InRange(new PersistentFloat("TotalTimePlayed", 0f).Value, 1.05f, 1.9f);
                // The Fullscreen Off choice saved in the first run is stored as 0.
                Assert.Equal(0, PlayerPrefsManager.GetInt(Constants.PlayerPrefConstants.GameSettings.Fullscreen.ToString()));
            }, prefs);
        }

        [Fact]
        public void EmptyOrTakenDisplayNameGetsFeedback() => Isolated.Run(() =>
        {
            Session session = Game.PastTheAgeGate();
            // The taken name is registered before the device login, so submitting it must fail.
            PlayFab.Headless.PlayFabTitle.CreatePlayer("Taken");
            session.Execute("click DeviceLogin");
            session.Wait(1f);

            session.Execute("type DisplayName Taken");
            session.Execute("click SubmitName");
            session.Wait(1f);
            Assert.Contains("That display name is unavailable", session.Screen());
            // The text after "DisplayName" is whitespace only. The prompt must stay open without
            // ever showing "Checking...".
            session.Execute("type DisplayName  ");
            session.Execute("click SubmitName");
            session.Wait(1f);
            Assert.Contains("Choose your name", session.Screen());
            Assert.DoesNotContain("Checking...", session.Screen());
        });

        [Fact]
        public void ReturnToStartShowsTheReasonInAPopupAndLetsThePlayerChoose() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            // The lobby name label is captured before the lobby is left, so it can be checked
            // after a new sign-in.
            TextMeshProUGUI lobbyName = Object.FindObjectOfType<SetDisplayNameOnAwake>().GetComponent<TextMeshProUGUI>();
            // What ChatManager does when the chat server kicks the player.
            SceneLoader.LoadBootloader("Kicked from chat");
            session.Wait(1f);
            Assert.Contains("Kicked from chat", session.Screen());
            Assert.Contains("Sign in", session.Screen());

            session.Execute("click CloseReason");
            Assert.DoesNotContain("Kicked from chat", session.Screen());

            // Now by Facebook, a new account: the next start must not sign in by device, and the
            // name given reaches no label of the lobby that is gone.
            session.Execute("click FacebookLogin");
            session.Wait(1f);
            // The Facebook sign-in is stored as the last login method, which keeps the next start
            // from signing in by device.
            Assert.Equal("Facebook", new PersistentString("LastLoginMethod", string.Empty).Value);
            session.Execute("type DisplayName Facey");
            session.Execute("click SubmitName");
            session.Wait(1f);
            // The old label must still show the first account's name after the new name is
            // submitted.
            Assert.Equal("Slimey", lobbyName.text);
            Assert.True(session.WaitFor(() => LobbyManager.IsInstantiated && SpawnManager.Instance.LocalSnail != null));
        });

        [Fact]
        public void AnotherPlayersDataFetchedBesideTheOwnIsNotTakenForTheOwn() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            // A second player is created so that fetches for another id can run beside the
            // player's own.
            string me = UserManager.CurrentUser.UserId, bob = PlayFab.Headless.PlayFabTitle.CreatePlayer("Bob");
            PlayFab.Headless.PlayFabTitle.SetReadOnlyData(bob, "isAdmin", "true");
            var seen = new System.Collections.Generic.List<string>();
            // Each handler logs the PFID of the data it received, together with the current user's
            // own state at that moment.
            UserManager.CustomDataFetchSucceeded += d => seen.Add(d["PFID"] + " loadout " + (UserManager.CustomDataValue("CurrentLoadout") != ""));
            UserManager.CustomReadOnlyDataFetchSucceeded += d => seen.Add(d["PFID"] + " admin " + UserManager.IsAdmin);
            UserManager.FetchUserCustomData(bob);
            UserManager.FetchUserCustomData(me);
            UserManager.FetchUserCustomReadOnlyData(bob, new System.Collections.Generic.List<string> { "isAdmin" });
            UserManager.FetchUserCustomReadOnlyData(me);
            session.Wait(0.5f);
            // Bob's isAdmin value of true must never make the current user an admin, and fetching
            // Bob's data must not clear the current user's loadout. The events must arrive in call
            // order.
            Assert.Equal(new[] { bob + " loadout True", me + " loadout True", bob + " admin False", me + " admin False" }, seen);
        });

        /// <summary>A first run that creates an email account (with a username when one is given).</summary>
        private static Session CreateAccount(string path, string username)
        {
            Session session = Game.PastTheAgeGate(path);
            session.Execute("type Email shelly@example.com");
            session.Execute("type Password slowandsteady");
            // A null username leaves the Username field empty.
            if (username != null)
            {
                session.Execute("type Username " + username);
            }
            session.Execute("click CreateAccount");
            // The one-second wait lets account creation finish before callers read the screen.
            session.Wait(1f);
            return session;
        }
    }
}
