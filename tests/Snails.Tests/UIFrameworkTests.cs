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
        public void HostShowsTheFirstSceneAndQuits() => Isolated.Run(() =>
        {
            Session session = Game.Start();
            session.Wait(0.5f);

            Assert.Contains("Website", session.Screen());
            session.Execute("quit");
            Assert.True(session.Ended);
            Assert.True(Engine.QuitRequested);
        });

        [Fact]
        public void PanelOpenedByButtonHidesHudUntilEscapeClosesIt() => Isolated.Run(() =>
        {
            Session session = Game.Start();
            session.Wait(2f);
            session.Execute("key Clear");

            Assert.Equal("", session.Execute("click InfoButton"));
            Assert.Contains("Help page", session.Screen());
            Assert.False(Game.Object("HUD").activeSelf);
            Assert.False(Game.Object("InfoHint").activeSelf);
            Assert.Equal(0f, Game.Object("Scoreboard").GetComponent<CanvasGroup>().alpha);

            session.Execute("click InfoButton");
            Assert.True(Game.Object("Info").GetComponent<ToggledUI>().IsShown);

            session.Execute("key Clear");
            Assert.DoesNotContain("Help page", session.Screen());
            Assert.True(Game.Object("HUD").activeSelf);
            Assert.True(Game.Object("InfoHint").activeSelf);
            Assert.Equal(1f, Game.Object("Scoreboard").GetComponent<CanvasGroup>().alpha);
        });

        [Fact]
        public void LinkWithConfirmationOpensOnlyAfterYes() => Isolated.Run(() =>
        {
            Session session = Game.Start();

            session.Execute("click WebsiteButton");
            Assert.Equal(new[] { "https://example.com/news" }, Engine.OpenedUrls);

            session.Execute("click ForumButton");
            Assert.Contains("open a website", session.Screen());
            session.Execute("click No");
            Assert.DoesNotContain("open a website", session.Screen());
            Assert.Single(Engine.OpenedUrls);

            session.Execute("click ForumButton");
            session.Execute("click Yes");
            Assert.Equal("https://example.com/forum", Engine.OpenedUrls[1]);
        });

        [Fact]
        public void ErrorPopupIsSpawnedOnThePopupCanvasAndGoesAfterItsButton() => Isolated.Run(() =>
        {
            Session session = Game.Start();
            int accepted = 0;

            UIConfirmMenu.CreateErrorPopup("Could not join", () => accepted++);
            session.Frame();
            GameObject popup = Game.Object("UI_GenericErrorPopup");
            Assert.Equal("PopupCanvas", popup.transform.parent.name);
            Assert.Contains("Could not join", session.Screen());

            session.Execute("click UI_GenericErrorPopup/Accept");
            Assert.Equal(1, accepted);
            Assert.True(popup == null);
        });

        [Fact]
        public void TabsSwitchByHeaderAndByToggle() => Isolated.Run(() =>
        {
            Session session = Game.Start();
            session.Wait(2f);
            Assert.Contains("Moving page", session.Screen());

            session.Execute("click ShootingToggle");
            Assert.Contains("Shooting page", session.Screen());
            Assert.DoesNotContain("Moving page", session.Screen());

            session.Execute("click DontShowAgain");
            session.Execute("key Clear");
            session.Execute("click InfoButton");
            Assert.Contains("Help page", session.Screen());
            session.Execute("click AboutTab");
            Assert.Contains("About page", session.Screen());
            Assert.DoesNotContain("Help page", session.Screen());
            Assert.Equal(Color.white, Game.Object("AboutTab").GetComponentInChildren<TextMeshProUGUI>().color);
        });

        [Fact]
        public void TutorialShowsOnceAndTheQuitButtonEndsTheGame()
        {
            string prefs = Game.TempPath("PlayerPrefs.json");
            Isolated.Run(path =>
            {
                Session first = Game.Start(path);
                first.Wait(2f);
                Assert.Contains("How to play", first.Screen());
                first.Execute("click DontShowAgain");
                first.Execute("click QuitButton");
                Assert.True(first.Ended);
            }, prefs);
            Isolated.Run(path =>
            {
                Session second = Game.Start(path);
                second.Wait(2f);
                Assert.DoesNotContain("How to play", second.Screen());
            }, prefs);
        }
    }
}
