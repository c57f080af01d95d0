using System.Linq;
using System.Reflection;
using Host;
using Photon.Headless;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

namespace Snails.Tests
{
    public class BattleTests
    {
        /// <summary>
        /// A two-team match with Alice (local, team 0) and Bob (remote). Test-local until the match
        /// (login → lobby → matchmaking → map) lands in main: it logs in, joins a room and builds a
        /// map with the host's battle HUD and a snail made of the host's battle parts.
        /// </summary>
        private static (Session session, RemoteClient bob, SnailController alice) Match()
        {
            Session session = Game.Start();
            Assembly host = typeof(Session).Assembly;
            LoginManager.Init();
            UserManager.Init();
            EquipmentManager.Init();
            LoginManager.LoginSeamlessly(true);
            session.Wait(0.5f);
            ProfileManager.Instance.LoadProfiles();
            session.Wait(0.5f);
            ((SnailLoadout)EquipmentManager.Loadout).Set(ProfileManager.Instance.GetWeaponProfile("cannon"), false);

            Engine.RegisterPrefab("Snail", () =>
            {
                GameObject snail = new GameObject("Snail");
                snail.AddComponent<PhotonView>();
                GameObject slot = new GameObject("WeaponSlot");
                slot.transform.SetParent(snail.transform, false);
                PrefabEquipmentSlot weaponSlot = slot.AddComponent<PrefabEquipmentSlot>();
                typeof(EquipmentSlot).GetField("_type", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(weaponSlot, Constants.ItemType.weapon);
                host.GetType("Host.Prefabs").GetMethod("AddBattleParts", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { snail });
                typeof(EquipmentController).GetField("_equipmentSlots", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(snail.GetComponent<EquipmentController>(), new System.Collections.Generic.List<EquipmentSlot> { weaponSlot });
                return snail;
            });
            Engine.RegisterScene("Garden", () =>
            {
                var (main, popups) = ((GameObject, GameObject))host.GetType("Host.Scenes").GetMethod("UI").Invoke(null, null);
                new GameObject("PhotonConnectionManager").AddComponent<PhotonConnectionManager>();
                new GameObject("GameManager").AddComponent<GameManager>();
                GameObject ground = new GameObject("Ground");
                ground.AddComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
                ground.transform.position = new Vector3(0f, -0.5f, 0f);
                host.GetType("Host.Scenes").GetMethod("BuildBattle", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { main, popups });
                var spawns = new System.Collections.Generic.List<TeamSpawn>();
                foreach (var team in new[] { Assets.Scripts.Common.Enums.TeamColors.Red, Assets.Scripts.Common.Enums.TeamColors.Blue })
                {
                    TeamSpawn spawn = new GameObject(team + "Spawn").AddComponent<TeamSpawn>();
                    typeof(TeamSpawn).GetField("_team", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(spawn, team);
                    spawn.transform.position = new Vector3(0f, 0f, spawns.Count * 8f);
                    spawns.Add(spawn);
                }
                TeamSpawnManager manager = new GameObject("Spawns").AddComponent<TeamSpawnManager>();
                typeof(TeamSpawnManager).GetField("_teamSpawnPoints", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, spawns);
            });

            PhotonNetwork.player.NickName = "Alice";
            PhotonNetwork.ConnectUsingSettings("1");
            session.Wait(0.3f);
            PhotonNetwork.JoinOrCreateRoom("match", new RoomOptions(), TypedLobby.Default);
            session.Wait(0.3f);
            PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "Team", 0 } });
            RemoteClient bob = PhotonServer.Join("Bob");
            bob.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "Team", 1 } });
            UnityEngine.SceneManagement.SceneManager.LoadScene("Garden");
            session.Frame();
            GameManager.Instance.CreateGameMode(2, Enums.GameModeType.TimedMatch, false);
            session.Wait(1f);
            SnailController alice = Object.FindObjectsOfType<SnailController>().Single(s => s.photonView.isMine);
            return (session, bob, alice);
        }

        [Fact]
        public void SnailSpawnsWithItsLoadoutMovesAndIsSeenByTheOtherPlayer()
        {
            Isolated.Run(() =>
            {
                (Session session, RemoteClient bob, SnailController alice) = Match();
                Assert.Same(alice, IdManager.GetPlayer(PhotonNetwork.player));
                Assert.Equal("cannon", alice.Weapon.Profile.GameItemId);
                Assert.Equal(100f, alice.health.MaxHealth);

                Vector3 start = alice.transform.position;
                Engine.SetAxis("Vertical", 1f);
                session.Wait(1f);
                Engine.SetAxis("Vertical", 0f);
                Assert.True(Vector3.Distance(start, alice.transform.position) > 1f);
                session.Wait(0.5f);
                Assert.Equal(alice.transform.position, (Vector3)bob.LastSerialized(alice.photonView.viewID)[0]);
            });
        }
    
        [Fact]
        public void FireShootsTheLoadoutsWeaponAndTheShellHitsAnEnemy()
        {
            Isolated.Run(() =>
            {
                (Session session, RemoteClient bob, SnailController alice) = Match();
                int bobSnail = bob.Instantiate("Snail", new Vector3(0f, 0f, 8f), Quaternion.Euler(0f, 180f, 0f));
                session.Wait(0.5f);

                session.Execute("key Fire");
                Assert.Contains(bob.Objects, o => o.Prefab == "Ammunition/CannonShell" && o.OwnerId == PhotonNetwork.player.ID);
                session.Wait(1f);
                Assert.Contains(bob.ReceivedRpcs, r => r.Method == "TriggerImpactEffect");
                ReceivedRpc damage = bob.ReceivedRpcs.Single(r => r.Method == "ApplyDamage");
                Assert.Equal(bobSnail, damage.ViewId);
                Assert.Equal(30f, (float)damage.Args[0]);
                Assert.Equal("3", Game.Object("Shots").GetComponent<TMPro.TextMeshProUGUI>().text);
            });
        }

        [Fact]
        public void AnEnemysHitLowersHealthAndShowsItOnTheHud()
        {
            Isolated.Run(() =>
            {
                (Session session, RemoteClient bob, SnailController alice) = Match();
                bob.Rpc(alice.photonView.viewID, "ApplyDamage", PhotonNetwork.player, 30f, bob.Player, alice.transform.position + Vector3.forward);
                session.Wait(0.2f);
                Assert.Equal(70f, alice.health.Current);
                string screen = session.Screen();
                Assert.Contains("70", screen);
                Assert.Contains("-30", screen);
                Assert.Contains("(hit)", screen);
                Assert.True(Game.Object("ScreenFlasher").GetComponentInChildren<UnityEngine.UI.Image>().color.a > 0f);
            });
        }
    
        [Fact]
        public void ASnailAtZeroHealthDiesAndRespawnsAtItsTeamsSpawn()
        {
            Isolated.Run(() =>
            {
                (Session session, RemoteClient bob, SnailController alice) = Match();
                alice.transform.position = new Vector3(3f, 0f, 3f);
                bob.Rpc(alice.photonView.viewID, "ApplyDamage", PhotonNetwork.player, 150f, bob.Player, Vector3.zero);
                session.Wait(0.5f);
                Assert.True(alice.health.IsDead);
                Assert.Contains("until respawn", session.Screen());
                Assert.Contains(bob.ReceivedRpcs, r => r.Method == "RpcDied");
                Assert.False(alice.ControlsEnabled);

                session.Wait(6f);
                Assert.False(alice.health.IsDead);
                Assert.Equal(100f, alice.health.Current);
                Assert.Equal(Vector3.zero, alice.transform.position);
                Assert.True(alice.ControlsEnabled);
                Assert.Contains(bob.ReceivedRpcs, r => r.Method == "RpcRevived");
            });
        }
    }
}
