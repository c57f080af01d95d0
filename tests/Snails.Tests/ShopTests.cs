using Host;
using UnityEngine.UI;
using Xunit;

namespace Snails.Tests
{
    public class ShopTests
    {
        [Fact]
        public void BuyingLowersTheBalanceOwnsAndEquipsTheItemAndWhatCantBeAffordedIsRefused() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            Assert.Contains("1000", session.Screen());

            session.Execute("click ShopButton");
            Assert.Contains("Rocket Launcher", session.Screen());
            session.Execute("click ShopSlot2");
            session.Execute("click Buy");
            session.Wait(2);

            Assert.Equal("400", Game.Object("GPBalance").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(UserInventoryManager.HasGameItem("rocket"));
            Assert.Equal("rocket", EquipmentManager.Loadout.Weapon.GameItemId);
            Assert.True(Game.Object("ShopSlot2").transform.Find("_overlay").gameObject.activeSelf);

            session.Execute("click ShopSlot3");
            session.Execute("click ShopSlot2");
            Assert.False(Game.Object("Buy").GetComponent<Button>().interactable);
            Assert.Contains("nothing to click", session.Execute("click Buy"));
        });
    }
}
