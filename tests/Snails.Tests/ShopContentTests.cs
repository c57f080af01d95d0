/*
 * Drives a logged-in headless lobby to check shop content end to end: cosmetics on the local snail
 * and on a remote one, inventory refetches and their retries, DLC validation at Steam login, the
 * featured kit's store overlay, in-app purchases on Android, and the lobby TV plus asset bundles
 * loaded from a patch. Each test runs its body through Isolated.Run and starts its own Session. It
 * issues UI commands by object name, then advances time with Wait or WaitFor before asserting,
 * because purchases, Photon sync and downloads only finish in later frames.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Photon.Headless;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

namespace Snails.Tests
{
    public class ShopContentTests
    {
        [Fact]
        public void SnailSlotsShowTheLoadoutTheLobbysOwnModelAndAnotherPlayersLoadoutFromPhoton() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            session.Execute("click ShopButton");
            session.Execute("click ShopSlot4");
            session.Execute("click Buy");
            // Two seconds gives the purchase and equip time to finish before the snail's model is
            // inspected.
            session.Wait(2);
            Transform face = SpawnManager.Instance.LocalSnail.transform.Find("faceSlot/mustache");
            Assert.NotNull(face.Find("Bristles"));
            // The rocket prefab must still be absent from PrefabManager at this point in the
            // lobby.
            Assert.Null(PrefabManager.Instance.GetGenericPrefab<Transform>("rocket"));

            RemoteClient rival = PhotonServer.Join("Rival");
            // The rival's loadout travels only as a JSON string in the CurrentLoadout Photon
            // property, and it is set before the snail is instantiated so the spawned remote snail
            // can read it.
            rival.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "CurrentLoadout", "{\"weaponId\":\"rocket\",\"helmetId\":\"vikingHelmet\"}" } });
            rival.Instantiate("Snail", Vector3.zero, Quaternion.identity);
            session.Wait(1);
            // Single picks the one snail whose photonView is not local, so the test fails if the
            // rival's snail did not spawn or spawned more than once.
            GameObject snail = Object.FindObjectsOfType<SnailController>().Single(s => !s.photonView.isMine).gameObject;
            // The helmet named in the rival's JSON must appear under helmetSlot, which shows that
            // the remote loadout was applied.
            Assert.NotNull(snail.transform.Find("helmetSlot/vikingHelmet"));
        });

        [Fact]
        public void InventoryIsRefetchedAfterAMatchReportAndRetriedThreeTimesOnFailure() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            int fetched = 0, failed = 0;
            // The counters are attached before the match report so that the refetch it triggers is
            // counted.
            UserInventoryManager.FetchInventorySucceeded += () => fetched++;
            UserInventoryManager.FetchInventoryFailed += () => failed++;
            CloudCodeManager.RunCloudScript(Enums.CloudCodeFunctionNames.MatchEndReport, new GameDataRequest<string>("{\"kills\":1,\"deaths\":0}"));
            session.Wait(1);
            // The MatchEndReport cloud call on its own must lead to exactly one successful
            // inventory fetch within a second.
            Assert.Equal(1, fetched);

            PlayFab.Headless.PlayFabTitle.Reset();
            UserInventoryManager.FetchUserInventory();
            session.Wait(1);
            // After PlayFabTitle.Reset, one explicit fetch must end in three failures with no new
            // success, so the tuple reads (1, 3).
            Assert.Equal((1, 3), (fetched, failed));
        });

        [Fact]
        public void SteamLoginChecksTheDlcBundlesAndFindsNothingOwned() => Isolated.Run(() =>
        {
            string prefs = Game.TempPath("PlayerPrefs.json");
            // The prefs file is written before Game.Start, so the session begins with AgeVerified
            // already set to 1.
            File.WriteAllText(prefs, "{\"AgeVerified\":1}");
            Session session = Game.Start(prefs);
            var results = new List<string>();
            // Each result is stored as the function name followed by the result with spaces and
            // newlines stripped, so the substring checks below don't depend on how the JSON is
            // laid out.
            CloudCodeManager.RunCloudScriptSucceeded += (function, result) => results.Add(function + result.Replace(" ", "").Replace("\n", ""));
            session.Wait(0.5f);
            session.Execute("click SteamLogin");
            session.Wait(1f);
            session.Execute("click SubmitName");
            Assert.True(session.WaitFor(() => DLCManager.IsInitialized));
            // The validation call must mention dlc_starter_pack and return an empty
            // grantedBundleIds array, and the inventory then lacks that item.
            Assert.Contains(results, r => r.StartsWith("PerformDLCValidation") && r.Contains("\"dlc_starter_pack\"") && r.Contains("\"grantedBundleIds\":[]"));
            Assert.False(UserInventoryManager.HasGameItem("dlc_starter_pack"));
        });

        [Fact]
        public void TheFeaturedKitOpensItsSteamPageAndClosesWithTheOverlayOwningNothing() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            // The kit's name and price are rendered on two lines of the lobby screen.
            Assert.Contains("Starter Kit\n$4.99", session.Screen());
            session.Execute("click FeaturedKit");
            session.Execute("click BuyKit");
            // Buying must open exactly one Steam store page, with the id listed here, and leave
            // the kit popup open.
            Assert.Equal(new uint[] { 1000010 }, Steam.SteamClient.OpenedStorePages);
            Assert.True(Game.Object("KitPopup").activeSelf);
            // Closing the overlay without owning the kit must, within half a second, hide the
            // popup, show no DLC validation popup and grant nothing.
            Steam.SteamClient.CloseOverlay();
            session.Wait(0.5f);
            Assert.False(Game.Object("KitPopup").activeSelf);
            Assert.False(Game.Object("DLCValidationPopup").activeSelf);
            Assert.False(UserInventoryManager.HasGameItem("dlc_starter_pack"));
        });

        [Fact]
        public void InAppPurchaseFailsUnpaidAndAnApprovedOneIsRefusedByTheReceiptValidation() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            // The platform is switched to Android after login and before any purchase is made.
            Engine.Platform = RuntimePlatform.Android;
            var outcomes = new List<string>();
            IAPManager.Instance.PurchaseSucceeded += () => outcomes.Add("bought");
            IAPManager.Instance.PurchaseFailed += () => outcomes.Add("failed");
            IAPManager.Instance.BuyProduct("gems_small");
            session.Wait(0.5f);
            // Without an approval, the test store makes the first purchase fail.
            Assert.Equal(new[] { "failed" }, outcomes);

            UnityEngine.Purchasing.Headless.TestStore.ApproveNextPurchase();
            IAPManager.Instance.BuyProduct("gems_small");
            session.Wait(1);
            // Even the approved purchase must be reported as failed, and the GM balance text must
            // stay at 20.
            Assert.Equal(new[] { "failed", "failed" }, outcomes);
            Assert.Equal("20", Game.Object("GMBalance").GetComponent<TMPro.TextMeshProUGUI>().text);
        });

        [Fact]
        public void TheLobbyTvShowsARemoteFileAndAPatchsBundleLoadsWithItsProgress() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            Assert.True(session.WaitFor(() => Game.Object("_tvImage").activeSelf, 5f));
            // The TV image must become active within five seconds, and its sprite texture must be
            // 4 pixels wide.
            Assert.True(Game.Object("_tvImage").GetComponent<UnityEngine.UI.Image>().sprite.texture.width == 4);

            // A patch as the patch library hands it in: its bundle downloads, then an asset loads from it.
            string url = new System.Uri(Path.Combine(System.AppContext.BaseDirectory, "content", "plate.png")).AbsoluteUri;
            AssetBundleManager bundles = new AssetBundleManager(new SkyVu.SkyVuEngine.Core.SkyVuPatch { DownloadURL = url, Version = 1 });
            var handle = bundles.LoadAsync<GameObject>("UIRoot");
            session.Wait(0.5f);
            // After half a second the manager must report IsDone with a bundle and Progress of 1,
            // and the handle must resolve to an asset named UIRoot.
            Assert.True(bundles.IsDone && bundles.HasBundle);
            Assert.Equal(1f, bundles.Progress);
            Assert.True(handle.isDone);
            Assert.Equal("UIRoot", handle.Resource.name);

            // A bundle whose download fails: its loads request nothing and their runners end.
            int runners = Engine.AllGameObjects().Count(go => go != null && go.name == "Runner");
            AssetBundleManager missing = new AssetBundleManager(new SkyVu.SkyVuEngine.Core.SkyVuPatch { DownloadURL = url + ".missing", Version = 1 });
            var lost = missing.LoadAsync<GameObject>("UIRoot");
            var lostObject = missing.LoadAsync("UIRoot", typeof(GameObject));
            session.Wait(0.5f);
            Assert.True(missing.IsDone && !missing.HasBundle);
            // A failed download still ends with IsDone true but no bundle, and neither the generic
            // load nor the typed load completes.
            Assert.False(lost.isDone || lostObject.isDone);
            Assert.Equal(runners, Engine.AllGameObjects().Count(go => go != null && go.name == "Runner"));
        });
    }
}
