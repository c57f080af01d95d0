using System;
using UnityEngine;

/// <summary>
/// Opens the device's touch keyboard and watches it each frame: it reports the keyboard's height
/// once it shows, and its final status and text when it closes, and hands a submitted text on.
/// </summary>
public class TouchScreenKeyboardHandler : MonoBehaviour
{
    #region Fields
    private TouchScreenKeyboard _keyboard;
    private Action<string> _onSubmit;
    private Action<string> _onCancel;
    private bool _openReported;
    #endregion

    #region Events
    private event Action<float> _keyboardOpened;
    /// <summary>
    /// The keyboard's height as a fraction of the screen's height.
    /// </summary>
    public event Action<float> KeyboardOpened
    {
        add { _keyboardOpened += value; }
        remove { _keyboardOpened -= value; }
    }

    private event Action<TouchScreenKeyboard.Status, string> _keyboardClosed;
    /// <summary>
    /// How the keyboard closed, and the text it held.
    /// </summary>
    public event Action<TouchScreenKeyboard.Status, string> KeyboardClosed
    {
        add { _keyboardClosed += value; }
        remove { _keyboardClosed -= value; }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Opens the keyboard on initialText. When it closes with Done, onSubmit gets the text;
    /// otherwise onCancel (which may be null) gets it. A keyboard already open is replaced.
    /// </summary>
    public void OpenKeyboard(string initialText, string placeholder, Action<string> onSubmit, Action<string> onCancel)
    {
        _onSubmit = onSubmit;
        _onCancel = onCancel;
        _openReported = false;
        _keyboard = TouchScreenKeyboard.Open(initialText, TouchScreenKeyboardType.Default, true, false, false, false, placeholder);
    }
    #endregion

    #region MonoBehaviour Callbacks
    private void Update()
    {
        if (_keyboard == null)
        {
            return;
        }

        if (_keyboard.status == TouchScreenKeyboard.Status.Visible)
        {
            // The keyboard's area is known only once it has appeared on screen.
            Rect area = TouchScreenKeyboard.area;
            if (!_openReported && area.height > 0 && Screen.height > 0)
            {
                _openReported = true;
                if (_keyboardOpened != null)
                {
                    _keyboardOpened(area.height / Screen.height);
                }
            }
            return;
        }

        OnKeyboardClosed();
    }

    private void OnDisable()
    {
        if (_keyboard != null)
        {
            _keyboard.active = false;
            _keyboard = null;
        }
    }
    #endregion

    #region Private Methods
    private void OnKeyboardClosed()
    {
        TouchScreenKeyboard keyboard = _keyboard;
        _keyboard = null;

        TouchScreenKeyboard.Status status = keyboard.status;
        string text = keyboard.text;

        if (_keyboardClosed != null)
        {
            _keyboardClosed(status, text);
        }

        if (status == TouchScreenKeyboard.Status.Done)
        {
            if (_onSubmit != null)
            {
                _onSubmit(text);
            }
        }
        else if (_onCancel != null)
        {
            _onCancel(text);
        }
    }
    #endregion
}
