/*
 * Builds the first scene's start pieces. A GameManager object carries a PhotonView, the
 * disconnected popup with its reconnect and battle-now buttons, the loading overlay with its snail
 * progress bar and the screen fader, and a separate object holds the connection manager and
 * play-time tracker. Next come the age gate, account selection, login-failed, display-name and
 * reason popups, which are handed together to one Bootloader component. AgeGate, Picker and Rect
 * are the helpers these builds use.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    internal static partial class Scenes
    {
        /// <summary>
        /// AgeGate adds one entry for each name in this order, so December is the first entry and
        /// January the last.
        /// </summary>
        private static readonly string[] Months = { "December", "November", "October", "September", "August", "July", "June", "May", "April", "March", "February", "January" };

        /// <summary>
        /// The start: the persistent managers (GameManager with its PhotonView, the lost-connection popup,
        /// its AutoLoadBattle behind the popup's "Battle now", the loading overlay with its snail progress and the
        /// fader; PhotonConnectionManager), the age gate, the account popup,
        /// the login-failed popup, the display-name screen and the Bootloader component.
        /// </summary>
        static partial void BuildStart(GameObject main, GameObject popups)
        {
            GameObject manager = Obj("GameManager");
            manager.Add<PhotonView>();
            // The disconnected popup is a child of the GameManager object rather than a canvas.
            ToggledUI lost = Panel<ToggledUI>(manager, "DisconnectedPopup", "Disconnected");
            GameObject lostContainer = lost.transform.Find("Container").gameObject;
            lost.gameObject.Add<ToggledUIPopup>().Set("_toggledUI", lost).Set("_message", Label(lostContainer, "Message", ""));
            // The reconnecting overlay is filled while active and hidden right after the reconnect
            // button is wired to it.
            GameObject reconnecting = Obj("ReconnectingOverlay", lostContainer);
            Button(lostContainer, "ReconnectButton", "Reconnect").gameObject.Add<ReconnectButton>()
                .Set("_reconnectingOverlay", reconnecting).Set("_reconnectingText", Label(reconnecting, "Text", "Reconnecting."));
            reconnecting.SetActive(false);
            Button battle = Button(lostContainer, "BattleNowButton", "Battle now");
            // The click first calls AutoJoinBattleRoom on the AutoLoadBattle added here and then
            // hides the popup, because listeners run in the order they were added.
            battle.onClick.AddListener(manager.Add<AutoLoadBattle>().AutoJoinBattleRoom);
            battle.onClick.AddListener(() => lost.Hide());
            // GameManager reaches the popup through the ToggledUIPopup added to the same object a
            // few lines above.
            manager.Add<Snails.GameManager>().Set("_disconnectedPropup", lost.GetComponent<ToggledUIPopup>());
            GameObject overlay = Obj("LoadingOverlay", manager);
            GameObject loading = Label(overlay, "Loading", "Loading...").gameObject;
            overlay.Add<LoadingOverlayManager>().Set("_container", loading);
            // Right is moved 100 to the right while Left keeps the default anchored position, so
            // the two markers are 100 apart on x.
            GameObject right = Rect("Right", loading);
            ((RectTransform)right.transform).anchoredPosition = new Vector2(100f, 0f);
            loading.Add<SnailProgressIndicator>().Set("_progressBar", Obj("Bar", loading).Add<Image>())
                .Set("_left", Rect("Left", loading).transform).Set("_right", right.transform).Set("_indicator", Rect("Snail", loading).transform);
            Image fader = Obj("ScreenFader", manager).Add<Image>();
            // A clear colour makes the fader start invisible.
            fader.color = Color.clear;
            fader.gameObject.Add<ScreenFaderController>().Set("_fader", fader);
            GameObject photon = Obj("PhotonConnectionManager");
            photon.Add<PhotonConnectionManager>();
            photon.Add<TotalTimePlayedTracker>();

            UIAgeGate ageGate = AgeGate(popups);

            ToggledUI accountPopup = Panel<ToggledUI>(popups, "AccountSelectionPopup", "Sign in");
            GameObject account = accountPopup.transform.Find("Container").gameObject;
            UIAccountSelection accountSelection = account.Add<UIAccountSelection>().Set("_toggledUI", accountPopup)
                .Set("_feedback", Label(account, "Feedback", ""));
            // The field name is built from the label, so "Email" becomes "_emailInputField".
            foreach (string field in new[] { "Username", "Email", "Password" })
            {
                accountSelection.Set("_" + field.ToLowerInvariant() + "InputField", Obj(field, account).Add<InputField>());
            }
            // The lookup relies on the Password field created in the loop above.
            account.transform.Find("Password").GetComponent<InputField>().contentType = InputField.ContentType.Password;
            // Only the first letter is lowered, so "DeviceLogin" becomes "_deviceLoginButton".
            foreach (string button in new[] { "DeviceLogin", "UsernameLogin", "EmailLogin", "SteamLogin", "FacebookLogin", "CreateAccount", "RecoveryEmail" })
            {
                accountSelection.Set("_" + char.ToLowerInvariant(button[0]) + button.Substring(1) + "Button", Button(account, button));
            }

            ToggledUI failed = Panel<ToggledUI>(popups, "LoginFailedPopup", "Login failed");
            GameObject failedContainer = failed.transform.Find("Container").gameObject;
            // The message label is handed to the Bootloader, not to the popup's own component.
            TextMeshProUGUI failedMessage = Label(failedContainer, "Message", "");
            failed.gameObject.Add<LoginFailedPopup>().Set("_toggledUI", failed).Set("_accountSelectionPopup", accountSelection)
                .Set("_retryButton", Button(failedContainer, "Retry"));

            ToggledUI nameEntry = Panel<ToggledUI>(popups, "DisplayNameEntry", "Choose your name");
            GameObject nameContainer = nameEntry.transform.Find("Container").gameObject;
            Button submit = Button(nameContainer, "SubmitName", "Submit");
            nameEntry.gameObject.Add<DisplayNameEntryController>().Set("_toggledUI", nameEntry).Set("_button", submit)
                .Set("_buttonText", submit.GetComponentInChildren<TextMeshProUGUI>())
                .Set("_displayName", Obj("DisplayName", nameContainer).Add<InputField>())
                .Set("_feedback", Label(nameContainer, "NameFeedback", ""));

            GameObject reason = Obj("ReasonPopup", popups);
            BasePopup reasonPopup = reason.Add<BasePopup>().Set("_message", Label(reason, "Reason", "")).Set("_closeButton", Button(reason, "CloseReason", "OK"));

            Obj("Bootloader").Add<Bootloader>()
                .Set("_ageGate", ageGate)
                .Set("_accountSelection", accountSelection)
                .Set("_loginFailedPopup", failed)
                .Set("_loginFailedMessage", failedMessage)
                .Set("_reasonPopup", reasonPopup);
        }

        /// <summary>The age gate: a month picker (December first, as the gate reads it) and a year picker.</summary>
        private static UIAgeGate AgeGate(GameObject parent)
        {
            // The gate hangs under the popup canvas passed in.
            GameObject gate = Obj("AgeGate", parent);
            Label(gate, "Title", "When were you born?");
            VerticalScrollSnap months = Picker(gate, "MonthPicker");
            foreach (string month in Months)
            {
                // Each month is a Rect under the picker's content with a Text label, added in
                // Months order.
                Label(Rect(month, months.GetComponent<ScrollRect>().content.gameObject), "Text", month);
            }
            VerticalScrollSnap years = Picker(gate, "YearPicker");
            // The consent popup and the too-young popup are built and then made inactive.
            GameObject consent = Obj("ConsentPopup", gate);
            Label(consent, "Text", "Do you agree to the terms of service?");
            Toggle agree = Obj("ConsentToggle", consent).Add<Toggle>();
            Label(agree.gameObject, "Label", "I agree");
            Button accept = Button(consent, "ConsentButton", "Continue");
            consent.SetActive(false);
            GameObject stoneWall = Obj("StoneWallPopup", gate);
            Label(stoneWall, "Text", "Sorry, you are too young to play.");
            stoneWall.SetActive(false);
            CanvasGroup group = gate.Add<CanvasGroup>();
            // Alpha 0 makes the gate start fully transparent, and UIAgeGate receives the group
            // that controls its alpha.
            group.alpha = 0f;
            return gate.Add<UIAgeGate>()
                .Set("_monthScrollSnap", months)
                .Set("_yearScrollSnap", years)
                .Set("_yearScrollSnapContent", years.GetComponent<ScrollRect>().content)
                .Set("_yearPrefab", Prefabs.SceneAsset("Scene/YearEntry", () => { GameObject year = Rect("Year"); Label(year, "Text", ""); return year; }))
                .Set("_okButton", Button(gate, "OK"))
                .Set("_consentPopup", consent)
                .Set("_consentToggle", agree)
                .Set("_consentButton", accept)
                .Set("_stoneWallPopup", stoneWall)
                .Set("_canvasGroup", group)
                .Set("_defaultColor", Color.white)
                .Set("_selectedColor", Color.yellow)
                .Set("_scaleTime", 0.2f);
        }

        /// <summary>A list of pages, one page (40 high) at a time.</summary>
        private static VerticalScrollSnap Picker(GameObject parent, string name)
        {
            // The picker is 200 wide and 40 high. Its content is a child Rect, and that child is
            // the scroll content the snap works on.
            GameObject picker = Rect(name, parent);
            ((RectTransform)picker.transform).sizeDelta = new Vector2(200, 40);
            picker.Add<ScrollRect>().content = (RectTransform)Rect("Content", picker).transform;
            return picker.Add<VerticalScrollSnap>();
        }

        /// <summary>
        /// Creates an object that has a RectTransform from the start. With a null parent it stays a
        /// root object.
        /// </summary>
        public static GameObject Rect(string name, GameObject parent = null)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                // Passing false keeps the new object's local position, rotation and scale instead
                // of keeping its world placement.
                go.transform.SetParent(parent.transform, false);
            }
            return go;
        }
    }
}
