/*
 * Follows the lobby room and the way from it to a match and back, each test in a fresh game logged
 * in as Slimey. PhotonServer acts as other clients and drops the connection, and PlayFabTitle
 * records what the title receives. Most checks wait on game state with WaitFor, which runs frames
 * up to its limit (20 s unless given) and returns whether the condition held, so each wait is
 * wrapped in Assert.True.
 */
using System.Linq;
using Host;
using Photon.Headless;
using PlayFab.Headless;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Snails.Tests
{
    public class LobbyTests
    {
        [Fact]
        public void LobbyIsCreatedAfterTheSearchAndShowsTagsMessageNewsAndTv() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            // The lobby room's name starts with Lobby-, and an EmptyLobbyNotification is recorded
            // with the title.
            Assert.StartsWith("Lobby-", PhotonNetwork.room.Name);
            Assert.Contains(PlayFabTitle.Records, r => r.Kind == "EmptyLobbyNotification");
            Assert.Equal("Slimey", Game.Object("NameTag(Clone)").GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            RemoteClient bob = PhotonServer.Join("Bob");
            bob.Instantiate("Snail", Vector3.zero, Quaternion.identity);
            // Each snail in the lobby gets one UILobbyPlayerInfo; after Bob leaves, his must go
            // within 2 s.
            Assert.True(session.WaitFor(() => Object.FindObjectsOfType<UILobbyPlayerInfo>().Length == 2));
            bob.Leave();
            Assert.True(session.WaitFor(() => Object.FindObjectsOfType<UILobbyPlayerInfo>().Length == 1, 2f));
            Assert.Contains("Welcome to the arena!", session.Screen());
            Assert.True(Game.Object("_tvImage").activeSelf);

            session.Execute("click NewsButton");
            Assert.Contains("Team matches are open.", session.Screen());
            Assert.False(Game.Object("NewsSpinner").activeSelf);
            // Opening the news fills the panel, hides the spinner and turns the button yellow.
            Assert.Equal(Color.yellow, Game.Object("NewsButton").GetComponent<UnityEngine.UI.Image>().color);

            // A refetch replaces the plates while their images still download: the old plates take none.
            Image oldImage = Game.Object("NewsPlate(Clone)").transform.Find("Image").GetComponent<Image>();
            TitleNewsManager.Fetch();
            session.Wait(1f);
            // The replaced plate never receives the sprite whose download it started, while the
            // new plate does.
            Assert.True(oldImage.sprite == null);
            Assert.True(Game.Object("NewsPlate(Clone)").transform.Find("Image").GetComponent<Image>().sprite != null);
        });

        [Fact]
        public void QuittingMatchmakingReturnsToTheLobbyGate() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            session.Execute("click BattleButton");
            Assert.True(session.WaitFor(() => PhotonNetwork.inRoom && PhotonNetwork.room.Name.StartsWith("Game")));
            // The new Game room counts the local player as 1 of 2.
            Assert.Contains("1 / 2", session.Screen());

            session.Execute("click BackToLobbyButton");
            Assert.True(session.WaitFor(() => LobbyManager.IsInstantiated && SpawnManager.Instance.LocalSnail != null));
            // Back in the lobby, the snail respawns at x = 10, within 0.1.
            Assert.Equal(10f, SpawnManager.Instance.LocalSnail.transform.position.x, 0.1f);
        });

        [Fact]
        public void LostConnectionShowsPopupAndReconnectReturnsToLobby() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            // Cutting the connection on the server side brings up the lost-connection popup within
            // 0.5 s.
            PhotonServer.DropConnection();
            session.Wait(0.5f);
            Assert.Contains("Lost connection", session.Screen());

            session.Execute("click ReconnectButton");
            Assert.True(session.WaitFor(() => PhotonNetwork.inRoom && SpawnManager.IsInstantiated && SpawnManager.Instance.LocalSnail != null));
            session.Wait(0.5f);
            Assert.DoesNotContain("Lost connection", session.Screen());
        });

        [Fact]
        public void AFailedCreateShowsTheErrorPopupAndRetryFindsARoom() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            session.Execute("click BattleButton");
            Assert.True(session.WaitFor(() => Game.Object("Searching") != null && Game.Object("Searching").activeInHierarchy));
            // The connection drops during the search: the room can't be created.
            PhotonServer.DropConnection();
            Assert.True(session.WaitFor(() => session.Screen().Contains("Failed to create a room.")));

            // Accept retries the search, which now reaches a Game room.
            session.Execute("click Accept");
            Assert.True(session.WaitFor(() => PhotonNetwork.inRoom && PhotonNetwork.room.Name.StartsWith("Game")));
            Assert.Contains("1 / 2", session.Screen());
        });

        [Fact]
        public void AutoLoadBattleReconnectsJoinsARoomAndStartsTheMatchAlone() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            PhotonServer.DropConnection();
            session.Wait(0.5f);
            // With the connection down, BattleNowButton reconnects by itself and goes on to the
            // match UI with only the local player.
            session.Execute("click BattleNowButton");
            Assert.True(session.WaitFor(() => GameModeUIManager.IsInstantiated));
            Assert.StartsWith("Game", PhotonNetwork.room.Name);
            Assert.DoesNotContain("Lost connection", session.Screen());
        });

        [Fact]
        public void ACorruptRoomIsFlaggedAndLeftByEveryone() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            // A room without a match length.
            var broken = new RoomOptions { MaxPlayers = 8, CustomRoomPropertiesForLobby = new[] { "GameMode", "Level" } };
            // Started is false, so the room is still open to the search.
            broken.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable { { "GameMode", "TimedMatch" }, { "Level", "Garden" }, { "Started", false }, { "TeamCount", 2 }, { "FF", false } };
            RemoteClient rival = PhotonServer.Join("Rival", "Broken", broken);
            session.Execute("click BattleButton");

            // The game tells the rival to leave through RpcLeaveCorruptRoom, marks the room with
            // RoomCorrupt, and then returns to the lobby itself.
            Assert.True(session.WaitFor(() => rival.ReceivedRpcs.Any(rpc => rpc.Method == "RpcLeaveCorruptRoom")));
            Assert.True(session.WaitFor(() => rival.Room.CustomProperties.ContainsKey("RoomCorrupt")));
            Assert.True(session.WaitFor(() => LobbyManager.IsInstantiated && SpawnManager.Instance.LocalSnail != null));
            Assert.Equal(10f, SpawnManager.Instance.LocalSnail.transform.position.x, 0.1f);
        });

        [Fact]
        public void SceneLoadsFadeAndLeavingAMatchShowsTheLoadingOverlay() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            Image fader = Game.Object("ScreenFader").GetComponent<Image>();
            session.Execute("click BattleButton");
            session.Wait(0.5f);
            // Half a second into the scene change, the fader is mid-fade and the search view isn't
            // there yet.
            Assert.InRange(fader.color.a, 0.1f, 0.9f);
            Assert.Null(Game.Object("Searching"));
            // Dark while the scene changes, then it fades in.
            Assert.True(session.WaitFor(() => Game.Object("Searching") != null && fader.color.a == 0f));

            Assert.True(session.WaitFor(() => PhotonNetwork.inRoom && PhotonNetwork.room.Name.StartsWith("Game")));
            // A second player lets the match begin; the game mode UI may take up to 30 s.
            PhotonServer.Join("Rival");
            Assert.True(session.WaitFor(() => GameModeUIManager.IsInstantiated, 30f));
            session.Wait(5f);
            // LeaveMatch is clicked after pressing Clear, the key the chat test ties to the
            // settings.
            session.Execute("key Clear");
            session.Execute("click LeaveMatch");
            // The loading overlay appears as soon as the player leaves. One frame after the lobby
            // loads, the snail element sits at x 100, and one second later the overlay is gone.
            Assert.Contains("Loading...", session.Screen());
            Assert.True(session.WaitFor(() => LobbyManager.IsInstantiated));
            session.Frame();
            Assert.Equal(100f, ((RectTransform)Game.Object("Snail").transform).anchoredPosition.x);
            session.Wait(1f);
            Assert.DoesNotContain("Loading...", session.Screen());
        });
    }
}
