using System.Collections.Generic;
using System.Linq;
using Constants;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    internal static partial class Scenes
    {
        /// <summary>
        /// The chat manager, the chat window (key ToggleUI or ChatButton; its members list wakes when it is
        /// first shown, after ChatManager.Start), the portrait chat with its own messages view (key Clear closes it),
        /// the emote wheel (EmotesButton) and the on-screen emote.
        /// </summary>
        static partial void BuildChat(GameObject main, GameObject popups, bool inMatch)
        {
            // The chat manager sits at the scene root, not under the UI.
            Obj("ChatManager").Add<ChatManager>();

            // Panel builds a "Container" child, and the Find calls below depend on that name.
            KeyToggledUI chat = Panel<KeyToggledUI>(main, "Chat", "Chat").Set("_buttonId", ObmeLorInput.Options.Chat).Set("_hideOnEscape", true);
            GameObject container = chat.transform.Find("Container").gameObject;
            chat.gameObject.Add<UIChatController>()
                .Set("_inputField", Obj("ChatInput", container).Add<TMP_InputField>())
                .Set("_messagesText", Label(container, "Messages", ""));
            // The member template is built with no parent and loaded back as an asset, so no
            // member appears in the scene itself.
            Obj("Members", container).Add<UIActiveMembersList>().Set("_selfColor", Color.yellow)
                .Set("_activeMemberPrefab", Template("Scene/ChatMember", () => Label(null, "Member", "").gameObject).GetComponent<TextMeshProUGUI>());
            Button(main, "ChatButton", "Chat").gameObject.Add<OpenToggledUIButton>().Set("_toggledUI", chat);

            ToggledUI portrait = Panel<ToggledUI>(main, "PortraitChat", "Chat").Set("_hideOnEscape", true);
            TextMeshProUGUI portraitMessages = Label(portrait.transform.Find("Container").gameObject, "Messages", "");
            // The portrait chat has its own UIChatController, so its messages go to its own view,
            // not the main window's.
            portrait.gameObject.Add<UIPortraitChat>().Set("_toggledUI", portrait).Set("_chatTextView", portraitMessages.transform)
                .Set("_uiChatController", portrait.gameObject.Add<UIChatController>().Set("_messagesText", portraitMessages))
                .Set("_kbHandler", portrait.gameObject.Add<TouchScreenKeyboardHandler>())
                .Set("_chatButton", Button(portrait.transform.Find("Container").gameObject, "KeyboardButton", "Type"));
            Button(main, "MobileChatButton", "Chat (touch)").gameObject.Add<OpenToggledUIButton>().Set("_toggledUI", portrait);

            EmoticonList emoticons = ScriptableObject.CreateInstance<EmoticonList>();
            // This private field is filled by reflection. It gets one entry per Emote value, so
            // every emote has a sprite, including those without a button.
            typeof(EmoticonList).GetField("_emoticons", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(emoticons, System.Enum.GetValues(typeof(Emote)).Cast<Emote>()
                .Select(e => new EmoticonData { type = e, sprite = Sprite.Create(new Texture2D(1, 1) { name = e.ToString() }, new Rect(0, 0, 1, 1), Vector2.zero) }).ToList());
            GameObject broadcaster = Obj("EmoteBroadcaster");
            // This fixed view ID must not clash with the others in a scene: 10, 900 and 901.
            broadcaster.Add<PhotonView>().viewID = 501;
            broadcaster.Add<EmoteBroadcaster>().Set("_emoteList", emoticons);

            ToggledUI wheel = Panel<ToggledUI>(main, "EmoteWheel", "Emotes").Set("_hideOnEscape", true);
            GameObject buttons = wheel.transform.Find("Container").gameObject;
            GameObject preview = Obj("Preview", buttons);
            var emoteButtons = new List<EmoteButton>();
            // Only these three emotes get wheel buttons.
            foreach (Emote emote in new[] { Emote.Happy, Emote.Angry, Emote.Wave })
            {
                Button button = Button(buttons, emote + "Emote", emote.ToString());
                emoteButtons.Add(button.gameObject.Add<EmoteButton>().Set("_type", emote).Set("_image", button.gameObject.Add<Image>())
                    .Set("_backgrounds", new[] { Obj("Background", button.gameObject).Add<Image>() })
                    .Set("_backgroundColor", Color.white).Set("_backgroundHighlightColor", Color.yellow)
                    .Set("_eventTrigger", button.gameObject.Add<EventTrigger>()));
            }
            wheel.gameObject.Add<PhotonView>();
            wheel.gameObject.Add<EmoteWheel>().Set("_emoteButtons", emoteButtons).Set("_previewContainer", preview)
                .Set("_previewImage", Obj("PreviewImage", preview).Add<Image>()).Set("_previewText", Label(preview, "PreviewName", ""));
            Button(main, "EmotesButton", "Emotes").gameObject.Add<OpenToggledUIButton>().Set("_toggledUI", wheel);

            GameObject display = Obj("EmoteDisplay", main);
            display.Add<CanvasGroup>();
            display.Add<EmoteDisplay>().Set("_fadeTime", 0.25f).Set("_emoteImage", Obj("EmoteImage", display).Add<Image>());
        }

        /// <summary>An asset the scene refers to (a prefab that is never placed itself).</summary>
        private static GameObject Template(string path, System.Func<GameObject> build)
        {
            // The prefab must be registered before Resources.Load can return it.
            UnityEngine.Headless.Engine.RegisterPrefab(path, build);
            // The caller gets the loaded asset, not an object placed in the scene.
            return Resources.Load<GameObject>(path);
        }
    }
}
