/*
 * Checks the path from the shop catalog to profiles, and from there to the saved and published
 * loadout, each test in a fresh game logged in as Slimey. The equipment screen changes only a
 * preview; the loadout changes when the screen closes. A second login with the same PlayerPrefs
 * file reaches the same PlayFab account and restores its saved loadout.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Snails.Tests
{
    public class EquipmentTests
    {
        [Fact]
        public void CatalogBecomesProfilesAndTheDefaultLoadoutIsSavedAndPublished() => Isolated.Run(() =>
        {
            Game.LogInToLobby();

            // GetUnknownProfile returns the catalog item as its concrete profile type; a new
            // account does not own it.
            BaseProfile rocket = ProfileManager.Instance.GetUnknownProfile("rocket");
            Assert.IsType<WeaponProfile>(rocket);
            Assert.Equal(("Rocket Launcher", Rarity.Rare, Color.blue, 600, false),
                (rocket.Name, rocket.Rarity, rocket.RarityColor, rocket.FirstCostAmount, rocket.IsOwned));
            Assert.Equal("cannon", EquipmentManager.Loadout.Weapon.GameItemId);
            // The loadout is also published as JSON in the Photon player property CurrentLoadout.
            Assert.Contains("\"weaponId\":\"cannon\"", (string)PhotonNetwork.player.CustomProperties["CurrentLoadout"]);
            Assert.Contains("\"weaponId\":\"rocket\",\"helmetId\":\"noHelmet\"", SnailLoadout.PropertiesFromLoadout((WeaponProfile)rocket, ProfileManager.NoHelmetProfile,
                ProfileManager.Instance.GetProfile<BagProfile>("backpack"), ProfileManager.Instance.GetProfile<TombstoneProfile>("stoneTombstone")));
        });

        [Fact]
        public void ASecondInitBuildsTheLoadoutFromThatSessionsCustomData() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            EquipmentManager.Weapon = ProfileManager.Instance.GetWeaponProfile("rocket");
            EquipmentManager.Save();
            session.Wait(1f);

            // Init, then the fetch, then LoadProfiles rebuild the loadout from the custom data
            // Save wrote, each step given a second of frames.
            EquipmentManager.Init();
            UserManager.FetchUserCustomData(UserManager.CurrentUser.UserId);
            session.Wait(1f);
            ProfileManager.Instance.LoadProfiles();
            session.Wait(1f);
            Assert.Equal("rocket", EquipmentManager.Loadout.Weapon.GameItemId);
        });

        [Fact]
        public void ScreenChangesOnlyThePreviewUntilClosedThenTheLoadoutIsSavedForTheNextLogin() => Isolated.Run(() =>
        {
            string prefs = Game.TempPath("PlayerPrefs.json");
            Session session = Game.LogInToLobby(playerPrefs: prefs);
            session.Execute("click ShopButton");
            session.Execute("click ShopSlot4");
            session.Execute("click Buy");
            // Buying slot 4 puts the mustache on as the face right away.
            session.Wait(2);
            session.Execute("key Clear");
            Assert.False(Game.Object("Settings").GetComponent<ToggledUI>().IsShown);
            Assert.Equal("mustache", EquipmentManager.Loadout.Face.GameItemId);

            session.Execute("key Equipment");
            Assert.False(Game.Object("Items").transform.Find("mustache/Locked").gameObject.activeSelf);
            session.Execute("click Items/mustache");
            // Clicking the worn mustache takes it off in the preview only, and clicking rocket,
            // which a new account doesn't own, leaves the weapon unchanged at close.
            session.Execute("click Items/rocket");
            Assert.Equal("mustache", EquipmentManager.Loadout.Face.GameItemId);
            Assert.Null(Game.Object("PreviewSnail").GetComponentsInChildren<LoadoutController>().FirstOrDefault(l => l.name == "mustache"));
            Game.Object("PreviewArea").GetComponent<EventTrigger>().OnDrag(new PointerEventData(EventSystem.current) { delta = new Vector2(10f, 0f) });
            // A 10-pixel drag to the right turns the preview by -10 degrees, which reads back as
            // 350 (to three decimals).
            Assert.Equal(350f, Game.Object("PreviewSnail").transform.localEulerAngles.y, 3);

            // Closing the screen commits the preview: no face, and the cannon stays.
            session.Execute("key Equipment");
            Assert.Equal("noFace", EquipmentManager.Loadout.Face.GameItemId);
            Assert.Equal("cannon", EquipmentManager.Loadout.Weapon.GameItemId);
            session.Quit();

            // The same PlayerPrefs means the same account, and its saved face comes back.
            Game.LogInToLobby(playerPrefs: prefs);
            Assert.Equal("noFace", EquipmentManager.Loadout.Face.GameItemId);
        });
    }
}
