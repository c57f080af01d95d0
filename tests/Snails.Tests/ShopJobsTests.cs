using System.Linq;
using Host;
using Photon.Headless;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

namespace Snails.Tests
{
    public class ShopJobsTests
    {
        [Fact]
        public void SnailSlotsShowTheLoadoutTheLobbysOwnModelAndAnotherPlayersLoadoutFromPhoton() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            session.Execute("click ShopButton");
            session.Execute("click ShopSlot4");
            session.Execute("click Buy");
            session.Wait(2);
            Transform face = SpawnManager.Instance.LocalSnail.transform.Find("faceSlot/mustache");
            Assert.NotNull(face.Find("Bristles"));

            RemoteClient rival = PhotonServer.Join("Rival");
            rival.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "CurrentLoadout", "{\"weaponId\":\"rocket\",\"helmetId\":\"vikingHelmet\"}" } });
            rival.Instantiate("Snail", Vector3.zero, Quaternion.identity);
            session.Wait(1);
            GameObject snail = Object.FindObjectsOfType<SnailController>().Single(s => !s.photonView.isMine).gameObject;
            Assert.NotNull(snail.transform.Find("helmetSlot/vikingHelmet"));
        });
    }
}
