using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Headless;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The scenes the code loads: for each, the root objects and the components the code expects
    /// there, with the fields a job needs set.
    /// </summary>
    internal static class Scenes
    {
        public const string First = "Bootloader";

        public static void Register()
        {
            Engine.RegisterScene(First, Bootloader);
        }

        private static void Bootloader()
        {
            Obj("EventSystem").Add<EventSystem>();
            GameObject root = Prefabs.UIRoot();
            GameObject main = root.transform.Find("MainCanvas").gameObject;
            GameObject popups = root.transform.Find("PopupCanvas").gameObject;

            ToggledUI info = Panel<ToggledUI>(main, "Info", "Info").Set("_hideOnEscape", true);
            Button(main, "InfoButton", "Info").gameObject.Add<OpenToggledUIButton>().Set("_toggledUI", info);
            Label(main, "InfoHint", "Press Info for help").gameObject.Add<HideWhileSpecificUIActive>().Set("_toggledUI", info);
            Label(main, "HUD", "HUD").gameObject.Add<HideWhileUIActive>();
            Label(main, "Scoreboard", "Scoreboard").gameObject.Add<HideWhileUIActiveViaCanvasGroup>();

            Button(main, "WebsiteButton", "Website").gameObject.Add<OpenURLButton>().Set("_url", "https://example.com/news");
            Button(main, "ForumButton", "Forum").gameObject.Add<OpenURLWithConfirmationButton>().Set("_url", "https://example.com/forum");
            Button(main, "QuitButton", "Quit").gameObject.Add<CloseAppButton>();

            GameObject confirmation = Obj("ConfirmationPopup", popups);
            confirmation.Add<ConfirmationPopup>()
                .Set("_confirmButton", Button(confirmation, "Yes"))
                .Set("_cancelButton", Button(confirmation, "No"));
        }

        /// <summary>A panel whose container holds a title.</summary>
        private static T Panel<T>(GameObject parent, string name, string title) where T : ToggledUI
        {
            GameObject panel = Obj(name, parent);
            GameObject container = Obj("Container", panel);
            Label(container, "Title", title);
            return panel.Add<T>().Set("_toggleContainer", container);
        }
    }
}
