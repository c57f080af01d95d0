using Host;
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
            string prefs = Game.TempPath("PlayerPrefs.json");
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
                Assert.True(session.WaitFor(() => SpawnManager.IsInstantiated && SpawnManager.Instance.LocalSnail != null));
                Assert.Contains("Slimey", session.Screen());
            }, prefs);
        }

        [Fact]
        public void YearPickerSnapsToTheDraggedYearAndUnderThirteenIsBlocked() => Isolated.Run(() =>
        {
            Session session = Game.Start();
            session.Wait(2f);
            GameObject picker = Game.Object("YearPicker");
            // A fling down by about 20 pages from 2000, slowing at the end.
            var data = new PointerEventData(EventSystem.current);
            foreach (IBeginDragHandler h in picker.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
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
            Assert.InRange(snap.CurrentPage, 120, 130);
            Assert.Equal(-40f * snap.CurrentPage, y, 0.5f);
            TextMeshProUGUI year = snap.ChildObjects[snap.CurrentPage].GetComponentInChildren<TextMeshProUGUI>();
            Assert.Equal(Color.yellow, year.color);
            Assert.Equal((1900 + snap.CurrentPage).ToString(), year.text);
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
                Session session = Game.Start(path);
                session.Wait(2f);
                // The first-run tutorial would otherwise close the account popup on the next run.
                session.Execute("click DontShowAgain");
                session.Execute("click OK");
                session.Execute("click ConsentToggle");
                session.Execute("click ConsentButton");
                session.Execute("type Email shelly@example.com");
                session.Execute("type Password slowandsteady");
                session.Execute("type Username Shelly");
                session.Execute("click CreateAccount");
                session.Wait(1f);
                Assert.Contains("Choose your name", session.Screen());
                session.Execute("quit");
            }, prefs);
            Isolated.Run(path =>
            {
                Session session = Game.Start(path);
                session.Wait(1f);
                session.Execute("type Username Shelly");
                session.Execute("type Password fastandloose");
                session.Execute("click UsernameLogin");
                session.Wait(1f);
                Assert.Contains("Login failed", session.Screen());

                session.Execute("click Retry");
                Assert.DoesNotContain("Login failed", session.Screen());
                session.Execute("type Password slowandsteady");
                session.Execute("click UsernameLogin");
                session.Wait(1f);
                Assert.Contains("Choose your name", session.Screen());
            }, prefs);
        }

        [Fact]
        public void EmptyOrTakenDisplayNameGetsFeedback() => Isolated.Run(() =>
        {
            Session session = Game.Start();
            PlayFab.Headless.PlayFabTitle.CreatePlayer("Taken");
            session.Wait(2f);
            session.Execute("click OK");
            session.Execute("click ConsentToggle");
            session.Execute("click ConsentButton");
            session.Execute("click DeviceLogin");
            session.Wait(1f);

            session.Execute("type DisplayName Taken");
            session.Execute("click SubmitName");
            session.Wait(1f);
            Assert.Contains("That display name is unavailable", session.Screen());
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
            // What ChatManager does when the chat server kicks the player.
            SceneLoader.LoadBootloader("Kicked from chat");
            session.Wait(1f);
            Assert.Contains("Kicked from chat", session.Screen());
            Assert.Contains("Sign in", session.Screen());

            session.Execute("click CloseReason");
            Assert.DoesNotContain("Kicked from chat", session.Screen());
        });
    }
}
