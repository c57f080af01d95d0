/*
 * Plays matchmaking against rooms and remote clients provided by a headless PhotonServer. The
 * tests cover a full match with a joined rival followed by a return to the lobby, a late join into
 * a match already marked as started, and joins to a room named Gone that must fail without side
 * effects. Outcomes are read from room names, screen text, the RPCs a remote client received and
 * PlayFabTitle records.
 */
using System.Linq;
using Host;
using Photon.Headless;
using PlayFab.Headless;
using UnityEngine;
using Xunit;

namespace Snails.Tests
{
    public class MatchTests
    {
        [Fact]
        public void BattleFindsARoomStartsWithASecondPlayerPlaysTheMatchAndReturnsToLobby() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            session.Execute("click BattleButton");
            Assert.True(session.WaitFor(() => PhotonNetwork.inRoom && PhotonNetwork.room.Name.StartsWith("Game")));
            // The ended room's name is kept so the second Battle can be shown to land somewhere
            // else.
            string ended = PhotonNetwork.room.Name;
            session.Wait(0.5f);
            // "1 / 2" shows the room waiting for its second player.
            Assert.Contains("1 / 2", session.Screen());

            PhotonServer.Join("Rival");
            Assert.True(session.WaitFor(() => Game.Object("UIMatchLoadingPopup(Clone)") != null, 15f));
            Assert.Contains("Rival", session.Screen());
            Assert.Contains("Slimey", session.Screen());

            Assert.True(session.WaitFor(() => GameModeUIManager.IsInstantiated, 15f));
            session.Wait(5f);
            Assert.Contains("4:5", session.Screen());
            Vector3 snail = TeamSpawnManager.Instance.LocalSnail.transform.position;
            // Team 0 spawns at RedSpawn objects and any other team at BlueSpawn objects. The snail
            // must stand within 0.1 units (x plus z distance) of one of its own team's spawns.
            string team = PhotonNetwork.player.TeamId() == 0 ? "RedSpawn" : "BlueSpawn";
            Assert.Contains(Engine().Where(go => go.name.StartsWith(team)), go => Mathf.Abs(go.transform.position.x - snail.x) + Mathf.Abs(go.transform.position.z - snail.z) < 0.1f);

            Assert.True(session.WaitFor(() => Game.Object("Result") != null && Game.Object("Result").activeInHierarchy, 300f));
            Assert.Contains("DRAW", session.Screen());
            Assert.Contains(PlayFabTitle.Records, r => r.Kind == "MatchEndReport");
            Assert.True(session.WaitFor(() => LobbyManager.IsInstantiated && SpawnManager.Instance.LocalSnail != null, 30f));
            // The draw counts as neither a win nor a loss.
            UserStatisticsManager.FetchUserStatistics();
            Assert.True(session.WaitFor(() => UserStatisticsManager.GetUserStat(Enums.UserStat.minutesPlayed) > 0));
            Assert.Equal(0, UserStatisticsManager.GetUserStat(Enums.UserStat.gamesLost));

            // Battle again: the ended room (closed, the rival still in it) is not listed; a new one is made.
            session.Execute("click BattleButton");
            // The new room must have a different name, proving the closed room was not joined
            // again.
            Assert.True(session.WaitFor(() => PhotonNetwork.inRoom && PhotonNetwork.room.Name.StartsWith("Game") && PhotonNetwork.room.Name != ended));
            session.Wait(1f);
            Assert.DoesNotContain("Failed to join", session.Screen());
        });

        [Fact]
        public void ALateJoinerAsksTheMasterForTheScoresAsItself() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            // These properties mark the match as already started with two teams, so clicking
            // Battle drops the player into a match in progress.
            var started = new RoomOptions { MaxPlayers = 8, CustomRoomPropertiesForLobby = new[] { "GameMode", "Level" } };
            started.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable { { "GameMode", "TimedMatch" }, { "Level", "Garden" }, { "Started", true },
                { "MatchStartTime", PhotonServer.Time }, { "MatchLength", 300f }, { "TeamCount", 2 }, { "FF", false } };
            RemoteClient rival = PhotonServer.Join("Rival", "Game1", started);
            session.Execute("click BattleButton");
            Assert.True(session.WaitFor(() => rival.ReceivedRpcs.Any(rpc => rpc.Method == "RpcInitScoreRequest"), 30f));
            // The request's first argument must be the local player. If it is not a PhotonPlayer,
            // the ?. yields null and the check fails.
            Assert.Equal(PhotonNetwork.player.ID, (rival.ReceivedRpcs.First(rpc => rpc.Method == "RpcInitScoreRequest").Args[0] as PhotonPlayer)?.ID);

            // A later join that fails (the room is gone) starts no new search for a room to create.
            PhotonConnectionManager.Instance.JoinRoom("Gone");
            session.Wait(10f);
            Assert.Equal("Game1", PhotonNetwork.room.Name);
            Assert.DoesNotContain("Failed to create a room", session.Screen());
        });

        [Fact]
        public void AJoinThatFailsAfterTheLobbyIsJoinedAgainStartsNoLobbySearchAndNoPopup() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            RemoteClient pal = PhotonServer.Join("Pal");
            session.Execute("click BattleButton");
            Assert.True(session.WaitFor(() => PhotonNetwork.inRoom && PhotonNetwork.room.Name.StartsWith("Game")));
            session.Wait(0.5f);
            session.Execute("click BackToLobbyButton");
            Assert.True(session.WaitFor(() => PhotonNetwork.inRoom && PhotonNetwork.room.Name == pal.Room.Name && LobbyManager.IsInstantiated));
            // Lobby notifications are counted before the failed join. An unchanged count
            // afterwards shows that no new lobby was searched for or created.
            int lobbiesMade = PlayFabTitle.Records.Count(r => r.Kind == "EmptyLobbyNotification");

            PhotonConnectionManager.Instance.JoinRoom("Gone");
            session.Wait(10f);
            Assert.Equal(pal.Room.Name, PhotonNetwork.room.Name);
            Assert.Equal(lobbiesMade, PlayFabTitle.Records.Count(r => r.Kind == "EmptyLobbyNotification"));
            Assert.DoesNotContain("Failed to join", session.Screen());
        });

        /// <summary>
        /// Gives every game object in the headless engine, which is used to find the spawn points.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<GameObject> Engine()
        {
            return UnityEngine.Headless.Engine.AllGameObjects();
        }
    }
}
