/*
 * Mobile chat view. Showing the chat forces portrait and opens the on-screen keyboard, and hiding
 * it restores rotation. Keyboard open and close events move the chat text's bottom anchor so it
 * sits above the keyboard, and submitted text goes to the chat controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPortraitChat : MonoBehaviour
{
    [SerializeField]
    private ToggledUI _toggledUI = null;

    [SerializeField]
    private TouchScreenKeyboardHandler _kbHandler = null;

    [SerializeField]
    private RectTransform _chatTextView = null;

    [SerializeField]
    private Button _chatButton = null;

    [SerializeField]
    private UIChatController _uiChatController = null;

    /// <summary>
    /// Setup replaces this value with the anchor set in the Inspector, so the starting value is
    /// never used after Start.
    /// </summary>
    private float _originalChatOffYAnchor = 75f;

    private ScreenOrientation _previousOrientation;

    private TouchScreenKeyboard _keyboard;

    private void Start()
    {
        SetupToggledUIListeners();
        SetupMobileKeyboardListeners();
    }

    #region Monobehaviour Lifecycle
    private void OnDestroy()
    {
        TeardownToggledUIListeners();
        TeardownMobileKeyboardListeners();
    }
    #endregion


    #region ToggledUI
    private void SetupToggledUIListeners()
    {
        _toggledUI.Shown += OnShown;
        _toggledUI.Hidden += OnHidden;
    }

    private void TeardownToggledUIListeners()
    {
        _toggledUI.Shown -= OnShown;
        _toggledUI.Hidden -= OnHidden;
    }

    private void OnShown(ToggledUI ui)
    {
        Debug.Log("Switching to Portrait chat!");

        _uiChatController.ChatOpened = true;

        // Saves the orientation in use before portrait is forced.
        _previousOrientation = Screen.orientation;
        Screen.orientation = ScreenOrientation.Portrait;
        OpenKeyboard();
    }

    private void OnHidden(ToggledUI ui)
    {
        Debug.Log("Switching back to normal game!");

        _uiChatController.ChatOpened = false;

        Screen.orientation = _previousOrientation;

        Screen.orientation = ScreenOrientation.AutoRotation;
    }
    #endregion
    #region TouchScreenKeyboard
    private void SetupMobileKeyboardListeners()
    {
        _originalChatOffYAnchor = _chatTextView.anchorMin.y;
        _kbHandler.KeyboardOpened += OnKeyboardOpened;
        _kbHandler.KeyboardClosed += OnKeyboardClosed;

        // The chat button reopens the keyboard after it has been dismissed.
        _chatButton.onClick.AddListener(OpenKeyboard);
    }

    private void TeardownMobileKeyboardListeners()
    {
        _kbHandler.KeyboardOpened -= OnKeyboardOpened;
        _kbHandler.KeyboardClosed -= OnKeyboardClosed;

        _chatButton.onClick.RemoveListener(OpenKeyboard);
    }

    private void OpenKeyboard()
    {
        // Opens with empty text and a placeholder, and submitted text is passed to
        // OnTextSubmitted.
        _kbHandler.OpenKeyboard(string.Empty, "Enter text...", OnTextSubmitted, null);
    }
    #endregion

    #region TouchScreenKeyboard Listeners
    private void OnTextSubmitted(string text)
    {
        _uiChatController.TrySendMessage(text);
    }

    private void OnKeyboardOpened(float keyboardRatio)
    {
        // keyboardRatio becomes the normalized bottom anchor, so a ratio of 0.4 starts the text
        // view 40 percent up its parent, with a 5-unit margin above that.
        _chatTextView.anchorMin = new Vector2(_chatTextView.anchorMin.x, keyboardRatio);
        _chatTextView.offsetMin = new Vector2(_chatTextView.offsetMin.x, 5);
    }

    private void OnKeyboardClosed(TouchScreenKeyboard.Status status, string text)
    {
        // Restores the anchor saved at setup and removes the margin.
        _chatTextView.anchorMin = new Vector2(_chatTextView.anchorMin.x, _originalChatOffYAnchor);
        _chatTextView.offsetMin = new Vector2(_chatTextView.offsetMin.x, 0);
    }
    #endregion
}
