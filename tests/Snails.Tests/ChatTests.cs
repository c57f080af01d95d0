/*
 * Drives whole chat and emote flows in a fresh game per test: each body logs in as Slimey through
 * Game.LogInToLobby, then acts as the other side with ChatServer or PhotonServer clients. It
 * checks both what those clients receive and what the screen shows. Isolated.Run calls a copy of
 * the body, loaded into its own load context, on an uninitialized instance, so a body uses only
 * its own locals and the statics of that fresh copy. Session.Wait between a remote action and an
 * assertion gives the game frames to handle it.
 */
using System.Collections.Generic;
using Host;
using Node.Headless;
using Photon.Headless;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Snails.Tests
{
    public class ChatTests
    {
        [Fact]
        public void ChatConnectsWithTheTicketAndTheMembersListFollowsJoinsAndLeaves() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            // The local player is already in the general channel right after login, so the
            // server's member list names the display name given to LogInToLobby.
            Assert.Contains("Slimey", ChatServer.Members("general"));

            // Connect, wait, then subscribe: the same order RivalInGeneral uses, so Rival joins
            // general while the game is running.
            var rival = ChatServer.Connect<ChatMessage>("Rival");
            session.Wait(0.2f);
            rival.Subscribe(new[] { "general" }, 0);
            session.Execute("click ChatButton");
            Assert.Contains("Rival", session.Screen());

            rival.Disconnect();
            session.Wait(0.2f);
            Assert.DoesNotContain("Rival", session.Screen());
        });

        [Fact]
        public void MessagesGoToTheChannelAndWhispersOnlyToTheirPlayer() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            var rival = ChatServer.Connect<ChatMessage>("Rival");
            var other = ChatServer.Connect<ChatMessage>("Other");
            var heard = new List<string>();
            // Only the first message of each public batch is recorded, and the prefixes tell the
            // three streams apart, so a whisper that reached Other would show up as an extra
            // "other" entry.
            rival.ReceivedPublicMessages += m => heard.Add(m[0].Text);
            rival.ReceivedPrivateMessage += m => heard.Add("private " + m.Text);
            other.ReceivedPrivateMessage += m => heard.Add("other " + m.Text);
            session.Wait(0.2f);
            rival.Subscribe(new[] { "general" }, 0);
            session.Wait(0.2f);

            session.Execute("key Chat");
            // While typing, the panel keys do nothing: Clear does not open the settings.
            session.Execute("key Clear");
            Assert.True(UIManager.ChatOpened);
            Assert.False(Game.Object("Settings").GetComponent<ToggledUI>().IsShown);
            session.Execute("type ChatInput hello snails");
            session.Execute("type ChatInput /w Rival psst");
            rival.PublishMessage("general", new ChatMessage("general", "Rival", "R1", "hi Slimey"));
            session.Wait(0.2f);
            // The order follows delivery: Slimey's public line, then the whisper to Rival, then
            // Rival's own line, which Rival also hears back from general; nothing reaches Other.
            Assert.Equal(new[] { "hello snails", "private psst", "hi Slimey" }, heard);
            // Own whispers are shown as "To name:", and all three lines appear together in the
            // order they were sent.
            Assert.Contains("Slimey: hello snails\nTo Rival: psst\nRival: hi Slimey", session.Screen());

            // A /w with a name but no message brings up the usage hint.
            session.Execute("type ChatInput /w Rival");
            Assert.Contains("To whisper, type /w name message", session.Screen());

            // Once the edit has ended, the chat's key closes it.
            session.Execute("key Chat");
            Assert.False(UIManager.ChatOpened || Game.Object("Chat").GetComponent<ToggledUI>().IsShown);
        });

        [Fact]
        public void BanStopsSendingKickReturnsToTheStartAndBlockedPlayersAreHidden() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            var heard = new List<string>();
            var rival = RivalInGeneral(session, heard);
            // The block list is the user's chatBlockList custom data; the 0.5 s wait lets the
            // update land before the blocked sender posts.
            UserManager.UpdateUserCustomData(new Dictionary<string, string> { { "chatBlockList", "BLOCKED1" } }, false, true);
            session.Wait(0.5f);

            // A ban is an action message sent privately to Slimey; its far-off expiration keeps it
            // in force for the whole test, and its reason appears on screen.
            var ban = new ChatMessage("Slimey", "Mod", "MOD1", "") { Action = Enums.ChatActions.ban };
            ban.ActionParameters["chatBanExpiration"] = "2099-01-01T00:00:00Z";
            ban.ActionParameters["chatBanReason"] = "spam";
            ChatServer.Tell("Slimey", ban);
            // Rival publishes a line whose sender carries the blocked id BLOCKED1, so it must stay
            // off Slimey's screen.
            rival.PublishMessage("general", new ChatMessage("general", "Troll", "BLOCKED1", "boo"));
            session.Wait(0.5f);
            session.Execute("click ChatButton");
            session.Execute("type ChatInput still here?");
            session.Wait(0.2f);
            // While banned, typed text never reaches Rival in general.
            Assert.Empty(heard.FindAll(t => t == "still here?"));
            Assert.Contains("Reason: spam", session.Screen());
            Assert.DoesNotContain("boo", session.Screen());

            // A kick needs no parameters; one second of frames takes the game back to the
            // Bootloader scene with the kick notice shown.
            ChatServer.Tell("Slimey", new ChatMessage("Slimey", "Mod", "MOD1", "") { Action = Enums.ChatActions.kick });
            session.Wait(1f);
            Assert.Equal("Bootloader", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Contains("Kicked from chat", session.Screen());
        });

        [Fact]
        public void PortraitChatSendsTheTouchKeyboardsText() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            var heard = new List<string>();
            var rival = RivalInGeneral(session, heard);
            session.Wait(0.2f);

            // The portrait button opens the same chat panel; the text comes from the touch
            // keyboard's submit instead of from typing into ChatInput.
            session.Execute("click MobileChatButton");
            Assert.True(UIManager.ChatOpened);
            TouchScreenKeyboard.Submit("from my phone");
            session.Wait(0.2f);
            Assert.Equal(new[] { "from my phone" }, heard);
            Assert.Contains("Slimey: from my phone", session.Screen());
        });

        [Fact]
        public void EmoteIsBroadcastShownOverTheSendersSnailAndOnTheOwnDisplay() => Isolated.Run(() =>
        {
            Session session = Game.LogInToLobby();
            // The rival joins the local player's own room and spawns a snail, whose view id is
            // used later to find its bubble.
            RemoteClient rival = PhotonServer.Join("Rival", PhotonNetwork.room.Name);
            int snail = rival.Instantiate("Snail", Vector3.zero, Quaternion.identity);
            session.Wait(0.5f);

            session.Execute("click EmotesButton");
            GameObject wave = Game.Object("WaveEmote");
            wave.GetComponent<EventTrigger>().OnPointerEnter(new PointerEventData(EventSystem.current));
            Assert.Contains("Wave", session.Screen());
            session.Execute("click WaveEmote");
            session.Wait(0.1f);
            // Choosing an emote sends RpcTriggerEmote with the emote as its second argument, and
            // it sets the local display's image straight away.
            Assert.Contains(rival.ReceivedRpcs, r => r.Method == "RpcTriggerEmote" && r.Args[1].Equals(Constants.Emote.Wave));
            Assert.Equal("Wave", Game.Object("EmoteImage").GetComponent<UnityEngine.UI.Image>().sprite.name);

            // An emote the rival sends to all must appear on the bubble of that rival's snail,
            // fully faded in after 0.5 s.
            rival.Rpc(501, "RpcTriggerEmote", PhotonTargets.All, rival.Player, Constants.Emote.Angry);
            session.Wait(0.5f);
            EmoteBubble bubble = PhotonView.Find(snail).GetComponentInChildren<EmoteBubble>();
            Assert.Equal(1f, bubble.GetComponent<CanvasGroup>().alpha);
            Assert.Equal("Angry", bubble.transform.Find("EmoteImage").GetComponent<UnityEngine.UI.Image>().sprite.name);
        });

        /// <summary>Another player in the "general" channel, noting what it hears there.</summary>
        private static Node.IChatClient<ChatMessage> RivalInGeneral(Session session, List<string> heard)
        {
            var rival = ChatServer.Connect<ChatMessage>("Rival");
            rival.ReceivedPublicMessages += m => heard.Add(m[0].Text);
            session.Wait(0.2f);
            rival.Subscribe(new[] { "general" }, 0);
            return rival;
        }
    }
}
