/*
 * Single shared yes/no dialog. Display shows a message and stores a callback. Whichever button is
 * pressed calls the callback with true or false, then clears it and hides the dialog.
 */
using System;
using Utils;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ConfirmationPopup : MonoBehaviourSingleton<ConfirmationPopup>
{
    [SerializeField]
    Button _confirmButton;
    [SerializeField]
    Button _cancelButton;
    [SerializeField]
    TextMeshProUGUI _message;

    private Action<bool> _onClick;

    private void Start()
    {
        _confirmButton.onClick.AddListener(OnConfirm);
        _cancelButton.onClick.AddListener(OnCancel);
        // The dialog is hidden after the listeners are wired, so it waits for Display.
        gameObject.SetActive(false);
    }

    public void Display(string message, Action<bool> onClick)
    {
        gameObject.SetActive(true);
        _message.text = message;
        _onClick = onClick;
    }

    private void OnConfirm()
    {
        _onClick(true);
        // Cleared so a stale callback is not carried over to the next Display.
        _onClick = null;
        gameObject.SetActive(false);
    }

    private void OnCancel()
    {
        _onClick(false);
        _onClick = null;
        gameObject.SetActive(false);
    }
}
