/*
 * Battle scenarios, each run in isolation, drive the headless game through a Session, with a
 * scripted second Photon client, Bob. Match sets up every test the same way: it logs in, starts a
 * battle room, and has Bob join with a loadout. It then waits for the local snail and spawns Bob's
 * snail facing it. Each test then feeds input commands, Bob's custom properties, serialized states
 * and RPCs. After simulated waits it asserts on scene objects, on the RPCs Bob received and on the
 * rendered screen text.
 */
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Host;
using Photon.Headless;
using PlayFab.Headless;
using UnityEngine;
using Xunit;

namespace Snails.Tests
{
    public class BattleTests
    {
        /// <summary>
        /// Slimey logs in and presses Battle; Bob joins the room with the given weapon in his loadout;
        /// on the map Bob's snail appears 8 m in front of Slimey's, facing her. With bobAccount, Bob
        /// signed in to a PlayFab account of that display name.
        /// </summary>
        private static (Session session, RemoteClient bob, SnailController alice, SnailController rival) Match(string bobWeapon = "cannon", string bobAccount = null)
        {
            Session session = Game.LogInToLobby();
            session.Execute("click BattleButton");
            // The battle button must have put the local player into a room named "Game..." before
            // Bob can join it.
            session.WaitFor(() => PhotonNetwork.inRoom && PhotonNetwork.room.Name.StartsWith("Game"));
            // With no bobAccount, Bob joins with a null user id. Otherwise a PlayFab player with
            // that display name is created and its id becomes Bob's user id.
            RemoteClient bob = PhotonServer.Join("Bob", userId: bobAccount == null ? null : PlayFabTitle.CreatePlayer(bobAccount));
            // The loadout is a JSON string in the player's custom properties, for example
            // {"weaponId":"cannon"}.
            bob.SetCustomProperties(new Hashtable { { "CurrentLoadout", "{\"weaponId\":\"" + bobWeapon + "\"}" } });
            // The local snail may take a while to be spawned, so this waits up to 30 s of game
            // time and fails the test if it never appears.
            Assert.True(session.WaitFor(() => TeamSpawnManager.Instance != null && TeamSpawnManager.Instance.LocalSnail != null, 30f));
            SnailController alice = TeamSpawnManager.Instance.LocalSnail.GetComponent<SnailController>();
            // A 180° turn about y makes Bob's snail face back toward Slimey's, 8 m along her
            // forward vector.
            bob.Instantiate("Snail", alice.transform.position + alice.transform.forward * 8f, alice.transform.rotation * Quaternion.Euler(0f, 180f, 0f));
            session.Wait(1f);
            // Single throws unless exactly one other SnailController exists, so this also checks
            // that Bob's Instantiate produced one snail.
            return (session, bob, alice, Object.FindObjectsOfType<SnailController>().Single(s => s != alice));
        }

        [Fact]
        public void SnailSpawnsWithItsLoadoutMovesAndIsSeenByTheOtherPlayer() => Isolated.Run(() =>
        {
            (Session session, RemoteClient bob, SnailController alice, SnailController rival) = Match("rocket");
            Assert.Same(alice, IdManager.GetPlayer(PhotonNetwork.player));
            Assert.Same(rival, IdManager.GetPlayer(bob.Player));
            Assert.Equal(0, IdManager.GetPhotonOwnerId(900)); // a health pack's scene view: no owner
            Assert.Equal("cannon", alice.Weapon.Profile.GameItemId);
            Assert.Equal("rocket", rival.Weapon.Profile.GameItemId);
            // Team 0 spawns at x = -20 and the other team at x = +20.
            Assert.Equal(PhotonNetwork.player.TeamId() == 0 ? -20f : 20f, alice.transform.position.x);

            Vector3 start = alice.transform.position;
            session.Execute("axis Vertical 1");
            session.Wait(1f);
            session.Execute("axis Vertical 0");
            session.Wait(0.5f);
            // One second of full forward input followed by half a second with none must move the
            // snail between 2 and 6 m, and the snail must stay on the ground (y ≈ 0).
            Assert.InRange(Vector3.Distance(start, alice.transform.position), 2f, 6f);
            Assert.Equal(0f, alice.transform.position.y, 2);
            // Bob's last received serialized state for Slimey's view holds the position first, and
            // it must match her local position exactly.
            Assert.Equal(alice.transform.position, (Vector3)bob.LastSerialized(alice.photonView.viewID)[0]);
        });

        [Fact]
        public void FireShootsTheLoadoutsWeaponAndTheShellHitsTheEnemy() => Isolated.Run(() =>
        {
            (Session session, RemoteClient bob, SnailController alice, SnailController rival) = Match();
            session.Execute("key Fire");
            // The shell is network-instantiated at once on the key press, owned by the local
            // player.
            Assert.Contains(bob.Objects, o => o.Prefab == "Ammunition/CannonShell" && o.OwnerId == PhotonNetwork.player.ID);
            session.Wait(1f);
            Assert.Contains(bob.ReceivedRpcs, r => r.Method == "TriggerImpactEffect");
            // A direct cannon hit on Bob's snail sends exactly one ApplyDamage of 30 for his view.
            Assert.Equal(30f, (float)bob.ReceivedRpcs.Single(r => r.Method == "ApplyDamage" && r.ViewId == rival.photonView.viewID).Args[0]);
            session.Wait(1f);
            // One second later the shell is gone from the network and no tracer object is left in
            // the scene.
            Assert.DoesNotContain(bob.Objects, o => o.Prefab == "Ammunition/CannonShell");
            Assert.DoesNotContain(UnityEngine.Headless.Engine.AllGameObjects(), go => go.GetComponent<TracerController>() != null);
        });

        [Fact]
        public void SplashHurtsByRangeTeamMatesTakeNoneAndTheVictimSeesTheHit() => Isolated.Run(() =>
        {
            (Session session, RemoteClient bob, SnailController alice, SnailController rival) = Match();
            // Bob's snail is moved to 16 m ahead, twice the spawn distance, so the shell now hurts
            // it only by splash. The expected damage there is 18, against 30 for a direct hit.
            bob.Serialize(rival.photonView.viewID, alice.transform.position + alice.transform.forward * 16f, rival.transform.rotation);
            session.Wait(0.5f);
            session.Execute("key Fire");
            session.Wait(1.5f);
            Assert.Equal(18f, (float)bob.ReceivedRpcs.Single(r => r.Method == "ApplyDamage").Args[0]);

            // Once Bob is on Slimey's team, another shot adds no ApplyDamage, so the count stays
            // at one.
            bob.SetCustomProperties(new Hashtable { { "Team", PhotonNetwork.player.TeamId() } });
            session.Wait(1.5f);
            session.Execute("key Fire");
            session.Wait(1.5f);
            Assert.Single(bob.ReceivedRpcs, r => r.Method == "ApplyDamage");

            // Bob hits Slimey for 30 from 1 m in front of her: 100 - 30 = 70, which must show on
            // the HUD with "-30", a "(hit)" marker and a visible screen flash.
            bob.Rpc(alice.photonView.viewID, "ApplyDamage", PhotonNetwork.player, 30f, bob.Player, alice.transform.position + alice.transform.forward);
            session.Wait(0.2f);
            Assert.Equal(70f, alice.health.Current);
            string screen = session.Screen();
            Assert.Contains("70", screen);
            Assert.Contains("-30", screen);
            Assert.Contains("(hit)", screen);
            Assert.True(Game.Object("ScreenFlasher").GetComponentInChildren<UnityEngine.UI.Image>().color.a > 0f);

            // In first person on a slope, a hit 3 m right and 4 m ahead of the snail points the arrow right and up.
            HitIndicationManager indicator = GameModeUIManager.Instance.HitIndicator;
            // The camera's aim mode is private, so it is forced to first person by reflection.
            typeof(CameraMode).GetField("_aimMode", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(indicator.Cam.transform.Find("_aimCamera").GetComponent<CameraMode>(), AimMode.FirstPerson);
            alice.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
            indicator.IndicateHit(alice.transform.TransformPoint(new Vector3(3f, 0f, 4f)), alice.transform);
            // Tilting the snail 45° about x puts it on a slope. The hit offset (3, 0, 4) has
            // length 5, so the arrow's up vector must be (3/5, 4/5, 0) = (0.6, 0.8, 0).
            Assert.Contains(Object.FindObjectsOfType<HitIndicationController>(), arrow => Vector3.Distance(arrow.Rect.up, new Vector3(0.6f, 0.8f, 0f)) < 0.01f);
        });

        [Fact]
        public void ASnailAtZeroHealthDiesRespawnsAndTheKillCountsForTheShootersTeam() => Isolated.Run(() =>
        {
            (Session session, RemoteClient bob, SnailController alice, SnailController rival) = Match();
            Vector3 spawn = alice.transform.position;
            session.Execute("axis Vertical 1");
            session.Wait(1f);
            session.Execute("axis Vertical 0");
            // 150 damage exceeds the full 100 health, so one RPC kills the snail.
            bob.Rpc(alice.photonView.viewID, "ApplyDamage", PhotonNetwork.player, 150f, bob.Player, Vector3.zero);
            session.Wait(0.5f);
            Assert.True(alice.health.IsDead);
            Assert.False(alice.ControlsEnabled);
            Assert.Contains("until respawn", session.Screen());
            Assert.Contains(bob.ReceivedRpcs, r => r.Method == "RpcDied");
            Team bobs = TeamManager.Instance.GetTeam(bob.Player.TeamId());
            Assert.Equal(1, bobs.Kills);
            Assert.True(bobs.Score > 0);

            // Six seconds later the snail must have respawned at full health, back at its spawn x
            // and with its controls on again.
            session.Wait(6f);
            Assert.False(alice.health.IsDead);
            Assert.Equal(100f, alice.health.Current);
            Assert.Equal(spawn.x, alice.transform.position.x);
            Assert.True(alice.ControlsEnabled);
            Assert.Contains(bob.ReceivedRpcs, r => r.Method == "RpcRevived");
            // The player-info JSON must still parse to a JSON object after the death and respawn.
            Assert.Equal(System.Text.Json.JsonValueKind.Object, System.Text.Json.JsonDocument.Parse(PlayerInfoManager.Instance.PlayerInfosJson).RootElement.ValueKind);

            // Bob's game reports Slimey's cannon kill of his snail: it counts for the cannon class.
            bob.Rpc(743, "RpcRecordHit", PhotonTargets.All, PhotonNetwork.player, bob.Player, 130, true, "cannon");
            session.Wait(0.5f);
            Assert.Equal(1, PlayerInfoManager.Instance.KillsByWeaponClass(WeaponClass.Cannon));
        });

        [Fact]
        public void AHealthPackHealsOnlyAHurtSnailAndTheMasterGivesItOnce() => Isolated.Run(() =>
        {
            (Session session, RemoteClient bob, SnailController alice, SnailController rival) = Match();
            // After four seconds the snail is driven backward until z <= -5, where the test
            // expects a health pack. A snail at full health stays at 100 there, and the HUD names
            // the pack.
            session.Wait(4f);
            session.Execute("axis Vertical -1");
            Assert.True(session.WaitFor(() => alice.transform.position.z <= -5f, 5f));
            session.Execute("axis Vertical 0");
            session.Wait(1f);
            Assert.Equal(100f, alice.health.Current);
            Assert.Contains("Health pack", session.Screen());

            bob.Rpc(alice.photonView.viewID, "ApplyDamage", PhotonNetwork.player, 60f, bob.Player, Vector3.zero);
            session.Wait(0.5f);
            // 100 - 60 leaves 40, so reading 90 means the pack, now usable by the hurt snail,
            // restored 50.
            Assert.Equal(90f, alice.health.Current);
            // The pack's view id depends on the side: 900 for a snail at negative x, 901
            // otherwise.
            int pack = alice.transform.position.x < 0f ? 900 : 901;
            bob.Rpc(pack, "ClaimPickup", PhotonTargets.MasterClient, bob.Player);
            session.Wait(0.5f);
            // The pack was just taken, so the master client rejects Bob's claim.
            Assert.Contains(bob.ReceivedRpcs, r => r.Method == "RejectClaim");
            session.Wait(20f);
            // After 20 more seconds the same claim is granted with a Pickup RPC.
            bob.Rpc(pack, "ClaimPickup", PhotonTargets.MasterClient, bob.Player);
            session.Wait(0.5f);
            Assert.Contains(bob.ReceivedRpcs, r => r.Method == "Pickup");
        });

        [Fact]
        public void TheHudShowsBloomReloadAmmoAimAndLockOn() => Isolated.Run(() =>
        {
            (Session session, RemoteClient bob, SnailController alice, SnailController rival) = Match();
            Assert.Contains("(aim)", session.Screen());
            Assert.DoesNotContain("LOCKED ON", session.Screen());
            // The cannon starts with 4 shots. One shot leaves 3 and widens the spread, so Accuracy
            // drops below 1.
            Assert.Equal("4", Game.Object("Shots").GetComponent<TMPro.TextMeshProUGUI>().text);
            session.Execute("key Fire");
            session.Wait(0.2f);
            Assert.True(GameModeUIManager.Accuracy < 1f);
            Assert.Equal("3", Game.Object("Shots").GetComponent<TMPro.TextMeshProUGUI>().text);
            // Three more shots a second apart empty the magazine, which starts the reload shown on
            // screen.
            for (int i = 0; i < 3; i++)
            {
                session.Wait(1f);
                session.Execute("key Fire");
            }
            Assert.Contains("Reloading", session.Screen());
            // Within three seconds the reload ends and the spread has recovered to full accuracy.
            session.Wait(3f);
            Assert.DoesNotContain("Reloading", session.Screen());
            Assert.Equal(1f, GameModeUIManager.Accuracy);
            // A lock-on RPC from Bob targeting Slimey must make the HUD show "LOCKED ON".
            bob.Rpc(alice.photonView.viewID, "LockedOnUpdatedRPC", PhotonNetwork.player, bob.Player, true);
            session.Wait(0.2f);
            Assert.Contains("LOCKED ON", session.Screen());
        });

        [Fact]
        public void TheAdminWeaponIsEquippedOnlyWhenTheOwnersReadOnlyDataSaysAdmin() => Isolated.Run(() =>
        {
            (Session session, RemoteClient bob, SnailController alice, SnailController rival) = Match("rocketAdminDisplay", "Robert");
            // Bob's PlayFab account, "Robert", has no admin read-only data, so the admin weapon
            // leaves his snail without a weapon profile.
            Assert.Null(rival.Weapon.Profile);

            // An admin whose display name is Bob's nickname doesn't make Bob's own account an admin's.
            PlayFabTitle.SetReadOnlyData(PlayFabTitle.CreatePlayer("Bob"), "isAdmin", "true");
            bob.SetCustomProperties(new Hashtable { { "CurrentLoadout", "{\"weaponId\":\"rocketAdminDisplay\"}" } });
            session.Wait(1f);
            Assert.Null(rival.Weapon.Profile);

            // Only admin data on Bob's own user id makes the resent loadout equip the admin
            // weapon.
            PlayFabTitle.SetReadOnlyData(bob.Player.UserId, "isAdmin", "true");
            bob.SetCustomProperties(new Hashtable { { "CurrentLoadout", "{\"weaponId\":\"rocketAdminDisplay\"}" } });
            session.Wait(1f);
            Assert.Equal("rocketAdminDisplay", rival.Weapon.Profile.GameItemId);
        });
    }
}
