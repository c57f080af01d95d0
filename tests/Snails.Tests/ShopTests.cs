/*
 * Checks buying from the PlayFab-backed shop. The first test covers the UI flow in a logged-in
 * headless session: it spends soft currency, owns and equips the item, then blocks a repeat
 * purchase. The second calls the purchasing proxy directly with a chosen currency. Before logging
 * in, the first test rewrites a copy of the title data so content paths point at the test output
 * directory and a second store exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Host;
using PlayFab.Headless;
using UnityEngine.UI;
using Xunit;

namespace Snails.Tests
{
    public class ShopTests
    {
        [Fact]
        public void BuyingLowersTheBalanceOwnsAndEquipsTheItemAndWhatCantBeAffordedIsRefused() => Isolated.Run(() =>
        {
            // The title has a second store, which another caller fetches while the shop is open.
            string title = Game.TempPath("title.json");
            // content/ paths become absolute, and a Sale store holding only goldShell is inserted
            // at the head of the Stores array; both Replace calls rely on those exact substrings
            // being in the title file.
            File.WriteAllText(title, File.ReadAllText(PlayFabTitle.DataPath).Replace("\"content/", "\"" + AppContext.BaseDirectory + "content/")
                .Replace("\"Stores\": [", "\"Stores\": [ { \"StoreId\": \"Sale\", \"CatalogVersion\": \"Items_Photon\", \"MarketingData\": { \"DisplayName\": \"Sale\" }, \"Items\": [ { \"ItemId\": \"goldShell\" } ] },"));
            // DataPath is set before login so the session reads the rewritten copy.
            PlayFabTitle.DataPath = title;
            Session session = Game.LogInToLobby();
            Assert.Contains("1000", session.Screen());

            session.Execute("click ShopButton");
            Assert.Contains("Rocket Launcher", session.Screen());
            session.Execute("click ShopSlot2");
            session.Execute("click Buy");
            session.Wait(2);

            // After ShopSlot2 is bought, the GP balance text reads 400, down from the 1000 shown
            // at login, and rocket is owned, equipped as the weapon and marked by the slot's
            // overlay.
            Assert.Equal("400", Game.Object("GPBalance").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(UserInventoryManager.HasGameItem("rocket"));
            Assert.Equal("rocket", EquipmentManager.Loadout.Weapon.GameItemId);
            Assert.True(Game.Object("ShopSlot2").transform.Find("_overlay").gameObject.activeSelf);

            session.Execute("click ShopSlot3");
            session.Execute("click ShopSlot2");
            // Reselecting the owned slot leaves Buy non-interactable, so the click command finds
            // nothing to click.
            Assert.False(Game.Object("Buy").GetComponent<Button>().interactable);
            Assert.Contains("nothing to click", session.Execute("click Buy"));

            StoreManager.FetchStore("Sale");
            session.Wait(1);
            // Fetching the Sale store while the shop is open must leave the shop's first slot
            // titled Cannon.
            Assert.Equal("Cannon", Game.Object("ShopSlot1").transform.Find("Title").GetComponent<TMPro.TextMeshProUGUI>().text);
        });

        [Fact]
        public void BuyingByIdInACurrencyChargesThatCurrencysPriceOrIsRefused() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            var proxy = new PlayFabPurchasingProxy();
            var outcomes = new List<string>();
            proxy.PurchaseGameItemSucceeded += (id, currency) => outcomes.Add(id + " " + currency);
            proxy.PurchaseGameItemFailed += error => outcomes.Add(error);
            proxy.PurchaseGameItem("rocket", Enums.CurrencyType.GM);
            session.Wait(1);
            proxy.PurchaseGameItem("rocket", Enums.CurrencyType.GP);
            session.Wait(1);
            // Buying rocket in GM must fail with the generic message, and then buying it in GP
            // must succeed and report the id and currency.
            Assert.Equal(new[] { "There was an issue with the purchase. Please try again.", "rocket GP" }, outcomes);
        });
    }
}
