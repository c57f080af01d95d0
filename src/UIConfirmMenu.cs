/*
 * Static factories load a named popup prefab from GUI/ through SkyVuResources and spawn it on the
 * popup canvas through UIElementSpawner. They then fill its UIConfirmMenu with the message, button
 * labels and callbacks. Empty accept labels become the shared OK text and the deny label defaults
 * to "X". Every button runs its callback if one is set, then deactivates and destroys the popup,
 * so each popup handles exactly one choice.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIConfirmMenu : UIBaseComponentController
{
    private const string GENERIC_CONFIRM_PREFAB_NAME = "UI_GenericTwoOptionPopup";
    private const string GENERIC_ERROR_PREFAB_NAME = "UI_GenericErrorPopup";
    private const string GENERIC_INFO_PREFAB_NAME = "UI_GenericInfoPopup";
    private const string GENERIC_CONFIRM_THREE_OPTIONS = "UI_GenericThreeOptionPopup";
    private const string GENERIC_CONFIRM_DECLINE_TEXT = "UI_GenericTwoOptionPopup";

    [SerializeField] private TextMeshProUGUI _messageText;
    [SerializeField] private TextMeshProUGUI _acceptButtonText;
    [SerializeField] private TextMeshProUGUI _denyButtonText;
    [SerializeField] private TextMeshProUGUI _alternateButtonText;
    [SerializeField] private Button _acceptButton;
    [SerializeField] private Button _denyButton;
    [SerializeField] private Button _alternateButton;

    private Action _accept;
    private Action _deny;
    private Action _alternateAction;

    /// <summary>
    /// Returns nothing; CreateInfoPopup and CreateCustomPopup hand back the spawned object instead.
    /// </summary>
    public static void CreateTwoOptionsPopup(string text, Action accept = null, Action deny = null, string acceptButtonText = null)
    {
        if (string.IsNullOrEmpty(acceptButtonText))
        {
            acceptButtonText = Constants.Messages.ButtonMessages.OK;
        }

        CreatePopup(text, GENERIC_CONFIRM_PREFAB_NAME, accept, deny, acceptButtonText, "X");
    }

    public static void CreateErrorPopup(string text, Action accept = null, string acceptButtonText = null)
    {
        if (string.IsNullOrEmpty(acceptButtonText))
        {
            acceptButtonText = Constants.Messages.ButtonMessages.OK;
        }

        CreatePopup(text, GENERIC_ERROR_PREFAB_NAME, accept, null, acceptButtonText, "X");
    }

    /// <summary>
    /// This passes the accept label as given; CreatePopup still turns an empty one into OK.
    /// </summary>
    public static void CreateThreeOptionsPopup(string text, Action accept, Action deny, string acceptButtonText, Action alternate, string alternateButtonText)
    {
        CreatePopup(text, GENERIC_CONFIRM_THREE_OPTIONS, accept, deny, acceptButtonText, "X", alternate, alternateButtonText);
    }

    public static GameObject CreateInfoPopup(string text, Action accept = null, string acceptButtonText = null)
    {
        if (string.IsNullOrEmpty(acceptButtonText))
        {
            acceptButtonText = Constants.Messages.ButtonMessages.OK;
        }
        return CreatePopup(text, GENERIC_INFO_PREFAB_NAME, accept, null, acceptButtonText, "X");
    }

    public static GameObject CreateCustomPopup(string text, Action accept, Action deny, string acceptButtonText, string denyButtonText)
    {
        return CreatePopup(text, GENERIC_CONFIRM_PREFAB_NAME, accept, deny, acceptButtonText, denyButtonText);
    }

    /// <summary>
    /// Returns null when the prefab cannot be loaded. A spawned popup without a UIConfirmMenu is
    /// returned uninitialized, with no text or callbacks.
    /// </summary>
    private static GameObject CreatePopup(string text, string prefabName, Action accept = null, Action deny = null, string acceptButtonText = null, string denyButtonText = "X", Action alternate = null, string alternateButtonText = "")
    {
        if (string.IsNullOrEmpty(acceptButtonText))
        {
            acceptButtonText = Constants.Messages.ButtonMessages.OK;
        }

        GameObject prefab = SkyVuResources.Instance.Load("GUI/" + prefabName) as GameObject;
        if (prefab != null)
        {
            var popup = UIElementSpawner.CreateElementRenderedOnTop(prefab, UICanvasType.Popup);
            if (popup != null)
            {
                UIConfirmMenu confirmMenu = popup.GetComponent<UIConfirmMenu>();
                if (confirmMenu != null)
                {
                    // The three-option Initialize is used only when an alternate label is given;
                    // with an empty label, any alternate action is dropped.
                    if (!string.IsNullOrEmpty(alternateButtonText))
                    {
                        confirmMenu.Initialize(text, accept, deny, acceptButtonText, denyButtonText, alternate, alternateButtonText);
                    }
                    else
                    {
                        confirmMenu.Initialize(text, accept, deny, acceptButtonText, denyButtonText);
                    }
                }
            }
            return popup;
        }
        return null;
    }

    /// <summary>
    /// This overload leaves _alternateAction as it was, which is null on a fresh popup.
    /// </summary>
    public void Initialize(string text, Action accept = null, Action deny = null, string acceptButtonText = null, string denyButtonText = "X")
    {
        if (string.IsNullOrEmpty(acceptButtonText))
        {
            acceptButtonText = Constants.Messages.ButtonMessages.OK;
        }

        _messageText.text = text;

        if (_acceptButtonText != null)
        {
            _acceptButtonText.text = acceptButtonText;
        }

        if (_denyButtonText != null)
        {
            _denyButtonText.text = denyButtonText;
        }

        _accept = accept;
        _deny = deny;
        // All three buttons are wired by SetupButtons, so an alternate button on a two-option
        // prefab just closes the popup.
        SetupButtons();
    }

    private void SetupButtons()
    {
        if (_acceptButton != null) _acceptButton.onClick.AddListener(Accept);
        if (_denyButton != null) _denyButton.onClick.AddListener(Deny);
        if (_alternateButton != null) _alternateButton.onClick.AddListener(Alternate);
    }

    /// <summary>
    /// Unlike the other overload, an empty accept label is used as given here; CreatePopup has
    /// already filled in OK.
    /// </summary>
    public void Initialize(string text, Action accept, Action deny, string acceptButtonText, string denyButtonText, Action alternate, string alternateButtonText)
    {
        _messageText.text = text;
        if (_acceptButtonText != null)
        {
            _acceptButtonText.text = acceptButtonText;
        }

        if (_denyButtonText != null)
        {
            _denyButtonText.text = denyButtonText;
        }

        if (_alternateButtonText != null)
        {
            _alternateButtonText.text = alternateButtonText;
        }

        _accept = accept;
        _deny = deny;
        _alternateAction = alternate;
        SetupButtons();
    }

    private void Alternate()
    {
        if (_alternateAction != null)
        {
            _alternateAction();
        }

        // The object is deactivated at once because Destroy only takes effect at the end of the
        // frame.
        gameObject.TrySetActive(false, true);
        Destroy(gameObject);
    }

    private void Accept()
    {
        if (_accept != null)
        {
            // The callback runs before the popup closes, so a callback that throws leaves the
            // popup on screen.
            _accept();
        }
        gameObject.TrySetActive(false, true);
        Destroy(gameObject);
    }

    private void Deny()
    {
        if (_deny != null)
        {
            _deny();
        }
        gameObject.TrySetActive(false, true);
        Destroy(gameObject);
    }
}
