using TMPro;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The prefabs the code loads by Resources path, with the parts and fields a job needs; the
    /// engine fills every other serialized reference with blank art.
    /// </summary>
    internal static partial class Prefabs
    {
        public static void Register()
        {
            Engine.RegisterPrefab("GUI/UIRoot", UIRoot);
            foreach (string popup in new[] { "UI_GenericTwoOptionPopup", "UI_GenericErrorPopup", "UI_GenericInfoPopup", "UI_GenericThreeOptionPopup" })
            {
                Engine.RegisterPrefab("GUI/" + popup, () => GenericPopup(popup));
            }
            RegisterNetwork();
            RegisterBattle();
            RegisterShop();
            RegisterChat();
        }

        /// <summary>The snail and the other PUN prefabs of the lobby and the match (Prefabs.Network.cs).</summary>
        static partial void RegisterNetwork();

        /// <summary>Weapons, ammunition, pickups and the battle HUD's pooled pieces (Prefabs.Battle.cs).</summary>
        static partial void RegisterBattle();

        /// <summary>Equipment models, shop items and the equipment list's items (Prefabs.Shop.cs).</summary>
        static partial void RegisterShop();

        /// <summary>Chat and emote pieces (Prefabs.Chat.cs).</summary>
        static partial void RegisterChat();

        /// <summary>
        /// The networked snail's parts, each added by its part of the game to the snail that
        /// Prefabs.Network.cs builds: health, weapon and the battle's parts (Prefabs.Battle.cs), the
        /// equipment slots (Prefabs.Shop.cs), the emote bubble (Prefabs.Chat.cs).
        /// </summary>
        static partial void AddBattleParts(GameObject snail);
        static partial void AddEquipmentSlots(GameObject snail);
        static partial void AddEmoteBubble(GameObject snail);

        /// <summary>The UI root with its main and popup canvases.</summary>
        public static GameObject UIRoot()
        {
            GameObject root = Obj("UIRoot", tag: "UIRoot");
            Obj("MainCanvas", root).Add<Canvas>();
            Obj("PopupCanvas", root).Add<Canvas>();
            return root;
        }

        private static GameObject GenericPopup(string name)
        {
            GameObject popup = Obj(name);
            TextMeshProUGUI message = Label(popup, "Message", "");
            Button accept = Button(popup, "Accept"), deny = Button(popup, "Deny");
            UIConfirmMenu menu = popup.Add<UIConfirmMenu>().Set("_messageText", message)
                .Set("_acceptButton", accept).Set("_acceptButtonText", accept.GetComponentInChildren<TextMeshProUGUI>())
                .Set("_denyButton", deny).Set("_denyButtonText", deny.GetComponentInChildren<TextMeshProUGUI>());
            if (name == "UI_GenericThreeOptionPopup")
            {
                Button alternate = Button(popup, "Alternate");
                menu.Set("_alternateButton", alternate).Set("_alternateButtonText", alternate.GetComponentInChildren<TextMeshProUGUI>());
            }
            return popup;
        }
    }
}
