using Host;
using Photon.Headless;
using PlayFab.Headless;
using UnityEngine;
using Xunit;

namespace Snails.Tests
{
    public class LobbyTests
    {
        [Fact]
        public void LobbyIsCreatedAfterTheSearchAndShowsTagsMessageAndNews() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            Assert.StartsWith("Lobby-", PhotonNetwork.room.Name);
            Assert.Contains(PlayFabTitle.Records, r => r.Kind == "EmptyLobbyNotification");
            Assert.Equal("Slimey", Game.Object("NameTag(Clone)").GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            Assert.Contains("Welcome to the arena!", session.Screen());

            session.Execute("click NewsButton");
            Assert.Contains("Team matches are open.", session.Screen());
            Assert.False(Game.Object("NewsSpinner").activeSelf);
            Assert.Equal(Color.yellow, Game.Object("NewsButton").GetComponent<UnityEngine.UI.Image>().color);
        });

        [Fact]
        public void QuittingMatchmakingReturnsToTheLobbyGate() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            session.Execute("click BattleButton");
            Assert.True(session.WaitFor(() => PhotonNetwork.inRoom && PhotonNetwork.room.Name.StartsWith("Game")));
            Assert.Contains("1 / 2", session.Screen());

            session.Execute("click BackToLobbyButton");
            Assert.True(session.WaitFor(() => LobbyManager.IsInstantiated && SpawnManager.Instance.LocalSnail != null));
            Assert.Equal(10f, SpawnManager.Instance.LocalSnail.transform.position.x, 0.1f);
        });

        [Fact]
        public void LostConnectionShowsPopupAndReconnectReturnsToLobby() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            PhotonServer.DropConnection();
            session.Wait(0.5f);
            Assert.Contains("Lost connection", session.Screen());

            session.Execute("click ReconnectButton");
            Assert.True(session.WaitFor(() => PhotonNetwork.inRoom && SpawnManager.IsInstantiated && SpawnManager.Instance.LocalSnail != null));
            session.Wait(0.5f);
            Assert.DoesNotContain("Lost connection", session.Screen());
        });
    }
}
