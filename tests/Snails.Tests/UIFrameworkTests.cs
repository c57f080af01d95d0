/*
 * Exercises the shared UI framework through headless sessions: quitting, panels that hide the HUD
 * while open, links gated by a confirmation prompt, error popups on the popup canvas, a spawner
 * that places objects on a canvas or next to a sibling, tab switching, and a tutorial whose
 * dismissal persists. Each test drives the UI by object name inside Isolated.Run. The tutorial
 * test instead uses two isolated runs over one prefs file, so the second run reads what the first
 * left behind.
 */
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

namespace Snails.Tests
{
    public class UIFrameworkTests
    {
        [Fact]
        public void HostShowsTheFirstSceneAndTheQuitButtonEndsIt() => Isolated.Run(() =>
        {
            Session session = Game.Start();
            session.Wait(0.5f);

            Assert.Contains("Website", session.Screen());
            session.Execute("click QuitButton");
            // Clicking QuitButton must end the session and record a quit request on the engine.
            Assert.True(session.Ended);
            Assert.True(Engine.QuitRequested);
        });

        [Fact]
        public void PanelOpenedByButtonHidesHudUntilEscapeClosesIt() => Isolated.Run(() =>
        {
            Session session = Game.Start();
            session.Wait(2f);
            session.Execute("key Clear");

            // An empty reply from Execute means the click found its target; opening Info hides HUD
            // and InfoHint and fades the scoreboard to alpha 0.
            Assert.Equal("", session.Execute("click InfoButton"));
            Assert.Contains("Help page", session.Screen());
            Assert.False(Game.Object("HUD").activeSelf);
            Assert.False(Game.Object("InfoHint").activeSelf);
            Assert.Equal(0f, Game.Object("Scoreboard").GetComponent<CanvasGroup>().alpha);

            // A second click on InfoButton leaves the panel shown rather than toggling it off, so
            // only the Clear key is left to close it.
            session.Execute("click InfoButton");
            Assert.True(Game.Object("Info").GetComponent<ToggledUI>().IsShown);

            session.Execute("key Clear");
            Assert.DoesNotContain("Help page", session.Screen());
            Assert.True(Game.Object("HUD").activeSelf);
            Assert.True(Game.Object("InfoHint").activeSelf);
            // Closing the panel must restore HUD, InfoHint and a scoreboard alpha of 1.
            Assert.Equal(1f, Game.Object("Scoreboard").GetComponent<CanvasGroup>().alpha);
        });

        [Fact]
        public void LinkWithConfirmationOpensOnlyAfterYes() => Isolated.Run(() =>
        {
            Session session = Game.Start();

            session.Execute("click WebsiteButton");
            // The website link opens at once, with no confirmation.
            Assert.Equal(new[] { "https://example.com/news" }, Engine.OpenedUrls);

            session.Execute("click ForumButton");
            Assert.Contains("open a website", session.Screen());
            session.Execute("click No");
            Assert.DoesNotContain("open a website", session.Screen());
            // Answering No closes the prompt and opens nothing, so OpenedUrls still holds exactly
            // one entry.
            Assert.Single(Engine.OpenedUrls);

            session.Execute("click ForumButton");
            session.Execute("click Yes");
            // After Yes, the forum address becomes the second opened URL.
            Assert.Equal("https://example.com/forum", Engine.OpenedUrls[1]);
        });

        [Fact]
        public void ErrorPopupIsSpawnedOnThePopupCanvasAndGoesAfterItsButton() => Isolated.Run(() =>
        {
            Session session = Game.Start();
            int accepted = 0;

            UIConfirmMenu.CreateErrorPopup("Could not join", () => accepted++);
            // One frame is run so that the popup created by CreateErrorPopup exists before it is
            // looked up.
            session.Frame();
            GameObject popup = Game.Object("UI_GenericErrorPopup");
            Assert.Equal("PopupCanvas", popup.transform.parent.name);
            Assert.Contains("Could not join", session.Screen());
            Assert.Equal("OK", popup.transform.Find("Accept/Label").GetComponent<TextMeshProUGUI>().text);

            session.Execute("click UI_GenericErrorPopup/Accept");
            Assert.Equal(1, accepted);
            // Accept must run the callback once and destroy the popup, which Unity's overloaded ==
            // then reports as null.
            Assert.True(popup == null);
        });

        [Fact]
        public void SpawnerPlacesANonUIElementOnItsCanvasAndAnElementDirectlyBelowItsSibling() => Isolated.Run(() =>
        {
            Session session = Game.Start();
            GameObject halo = new GameObject("Halo"), marker = new GameObject("Marker");
            halo.AddComponent<SpriteRenderer>();

            UIElementSpawner.CreateNonUIElementRenderedOnTop(halo, UICanvasType.Popup);
            // A plain SpriteRenderer object ends up parented directly under PopupCanvas.
            Assert.NotNull(Game.Object("PopupCanvas").transform.Find("Halo"));

            Transform hud = Game.Object("HUD").transform;
            int index = hud.GetSiblingIndex();
            Assert.True(index > 0);
            UIElementSpawner.CreateElementRenderedBelowSibling(marker, UICanvasType.Main, "HUD");
            // Marker must take HUD's old sibling index and push HUD down by one; for example, from
            // index 3 Marker lands at 3 and HUD moves to 4.
            Assert.Equal((index, index + 1), (hud.parent.Find("Marker").GetSiblingIndex(), hud.GetSiblingIndex()));
        });

        [Fact]
        public void TabsSwitchByHeaderAndByToggle() => Isolated.Run(() =>
        {
            Session session = Game.Start();
            session.Execute("click InfoButton");
            Assert.Contains("Help page", session.Screen());
            session.Execute("click AboutTab");
            Assert.Contains("About page", session.Screen());
            Assert.DoesNotContain("Help page", session.Screen());
            // The selected tab's header text turns white.
            Assert.Equal(Color.white, Game.Object("AboutTab").GetComponentInChildren<TextMeshProUGUI>().color);

            session = Game.LogInToLobby();
            // The WaitFor result is not asserted here; the lobby is expected to show the Moving
            // page before the toggle is clicked.
            session.WaitFor(() => session.Screen().Contains("Moving page"));
            session.Execute("click ShootingToggle");
            Assert.Contains("Shooting page", session.Screen());
            Assert.DoesNotContain("Moving page", session.Screen());
        });

        [Fact]
        public void TutorialShowsOnlyUntilDontShowAgainIsTicked()
        {
            // Both isolated runs share this prefs path, which is how the tutorial choice carries
            // over.
            string prefs = Game.TempPath("PlayerPrefs.json");
            Isolated.Run(path =>
            {
                Session first = Game.LogInToLobby(playerPrefs: path);
                Assert.True(first.WaitFor(() => first.Screen().Contains("How to play")));
                first.Execute("click DontShowAgain");
                // The first session quits after ticking DontShowAgain; the second run then starts
                // from the same prefs file.
                first.Execute("quit");
            }, prefs);
            Isolated.Run(path =>
            {
                Session second = Game.Start(path);
                second.WaitFor(() => SpawnManager.IsInstantiated && SpawnManager.Instance.LocalSnail != null);
                // The test waits for the local snail and then two more seconds, giving the
                // tutorial time to appear before asserting that it did not.
                second.Wait(2f);
                Assert.DoesNotContain("How to play", second.Screen());
            }, prefs);
        }
    }
}
