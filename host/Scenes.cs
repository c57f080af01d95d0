using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Headless;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The scenes the code loads: for each, the root objects and the components the code expects
    /// there, with the fields a job needs set. Each part of the game adds its own pieces in a file
    /// of its own (Scenes.*.cs) through the partial methods below.
    /// </summary>
    internal static partial class Scenes
    {
        public const string First = "Bootloader";

        public static void Register()
        {
            Engine.RegisterScene(First, Bootloader);
            RegisterOthers();
        }

        /// <summary>Lobby, matchmaking and the match maps (Scenes.Lobby.cs, Scenes.Match.cs).</summary>
        static partial void RegisterOthers();

        /// <summary>The start and login pieces of the first scene (Scenes.Start.cs).</summary>
        static partial void BuildStart(GameObject main, GameObject popups);

        /// <summary>Chat and emotes, in the lobby and in a match (Scenes.Chat.cs).</summary>
        static partial void BuildChat(GameObject main, GameObject popups, bool inMatch);

        /// <summary>The settings menu and the report popups, in the lobby and in a match (Scenes.Settings.cs).</summary>
        static partial void BuildSettings(GameObject main, GameObject popups, bool inMatch);

        /// <summary>The equipment screen, the shop and the balances, in the lobby (Scenes.Shop.cs).</summary>
        static partial void BuildShop(GameObject main, GameObject popups);

        /// <summary>The battle HUD and pickups in a match (Scenes.Battle.cs).</summary>
        static partial void BuildBattle(GameObject main, GameObject popups);

        /// <summary>An event system and a UI root with its two canvases.</summary>
        public static (GameObject main, GameObject popups) UI()
        {
            Obj("EventSystem").Add<EventSystem>();
            GameObject root = Prefabs.UIRoot();
            return (root.transform.Find("MainCanvas").gameObject, root.transform.Find("PopupCanvas").gameObject);
        }

        private static void Bootloader()
        {
            (GameObject main, GameObject popups) = UI();
            BuildStart(main, popups);

            ToggledUI info = Panel<ToggledUI>(main, "Info", "Info").Set("_hideOnEscape", true);
            GameObject tabs = Obj("Tabs", info.transform.Find("Container").gameObject);
            tabs.Add<UITabManager>();
            foreach (string tab in new[] { "Help", "About" })
            {
                Button header = Button(tabs, tab + "Tab", tab);
                header.gameObject.Add<UITextTabHeader>()
                    .Set("_button", header)
                    .Set("_content", Label(tabs, tab + "Page", tab + " page").gameObject)
                    .Set("_text", header.GetComponentInChildren<TMPro.TextMeshProUGUI>())
                    .Set("_selectedColor", Color.white)
                    .Set("_hiddenColor", new Color(0.5f, 0.5f, 0.5f, 1f));
            }
            Button(main, "InfoButton", "Info").gameObject.Add<OpenToggledUIButton>().Set("_toggledUI", info);
            Label(main, "InfoHint", "Press Info for help").gameObject.Add<HideWhileSpecificUIActive>().Set("_toggledUI", info);
            Label(main, "HUD", "HUD").gameObject.Add<HideWhileUIActive>();
            GameObject scoreboard = Label(main, "Scoreboard", "Scoreboard").gameObject;
            scoreboard.Add<HideWhileUIActiveViaCanvasGroup>().Set("_group", scoreboard.Add<CanvasGroup>());

            Button(main, "WebsiteButton", "Website").gameObject.Add<OpenURLButton>().Set("_url", "https://example.com/news");
            Button(main, "ForumButton", "Forum").gameObject.Add<OpenURLWithConfirmationButton>().Set("_url", "https://example.com/forum");
            Button(main, "QuitButton", "Quit").gameObject.Add<CloseAppButton>();

            GameObject confirmation = Obj("ConfirmationPopup", popups);
            confirmation.Add<ConfirmationPopup>()
                .Set("_confirmButton", Button(confirmation, "Yes"))
                .Set("_cancelButton", Button(confirmation, "No"));
        }

        /// <summary>The first-run tutorial of the lobby, with its two pages on toggles.</summary>
        public static void Tutorial(GameObject main)
        {
            ToggledUI tutorial = Panel<ToggledUI>(main, "Tutorial", "How to play").Set("_hideOnEscape", true);
            GameObject pages = tutorial.transform.Find("Container").gameObject;
            ToggleGroup group = pages.Add<ToggleGroup>();
            foreach (string page in new[] { "Moving", "Shooting" })
            {
                Toggle toggle = Obj(page + "Toggle", pages).Add<Toggle>();
                toggle.group = group;
                Label(toggle.gameObject, "Label", page);
                toggle.gameObject.Add<UITab>()
                    .Set("_toggle", toggle)
                    .Set("_onByDefault", page == "Moving")
                    .Set("_content", new[] { Label(pages, page + "Page", page + " page").gameObject });
            }
            Toggle dontShowAgain = Obj("DontShowAgain", pages).Add<Toggle>();
            Label(dontShowAgain.gameObject, "Label", "Don't show again");
            Obj("TutorialPopup", main).Add<TutorialPopup>().Set("_popup", tutorial).Set("_dontShowAgain", dontShowAgain);
        }

        /// <summary>A panel whose container holds a title.</summary>
        public static T Panel<T>(GameObject parent, string name, string title) where T : ToggledUI
        {
            GameObject panel = Obj(name, parent);
            GameObject container = Obj("Container", panel);
            Label(container, "Title", title);
            return panel.Add<T>().Set("_toggleContainer", container);
        }
    }
}
