using UnityEngine;
using UnityEngine.Headless;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The prefabs the code loads by Resources path, with the parts and fields a job needs; the
    /// engine fills every other serialized reference with blank art.
    /// </summary>
    internal static class Prefabs
    {
        public static void Register()
        {
            Engine.RegisterPrefab("GUI/UIRoot", UIRoot);
            foreach (string popup in new[] { "UI_GenericTwoOptionPopup", "UI_GenericErrorPopup", "UI_GenericInfoPopup", "UI_GenericThreeOptionPopup" })
            {
                Engine.RegisterPrefab("GUI/" + popup, () => GenericPopup(popup));
            }
        }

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
            popup.Add<UIConfirmMenu>()
                .Set("_acceptButton", Button(popup, "Accept"))
                .Set("_denyButton", Button(popup, "Deny"))
                .Set("_alternateButton", Button(popup, "Alternate"));
            return popup;
        }
    }
}
