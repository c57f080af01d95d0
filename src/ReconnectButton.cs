/*
 * A click shows a reconnecting overlay and asks PhotonConnectionManager to reconnect. Success
 * loads the lobby at the starting spawn, while failure logs the error and hides the overlay.
 * Update animates trailing dots on the overlay text.
 */
using Constants;
using Snails;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Utils;

public class ReconnectButton : ButtonClickHandler
{
    private const string RECONNECTING_TEXT = "Reconnecting";

    [SerializeField] private GameObject _reconnectingOverlay = default;
    [SerializeField] private TextMeshProUGUI _reconnectingText = default;

    private float _messageTimer;
    private int _currentMessageDots = 1;

    protected override void OnClick()
    {
        _reconnectingOverlay.SetActive(true);

        PhotonConnectionManager.Instance.ReconnectToPhoton(OnReconnectedToPhoton, OnFailedToReconnect);
    }

    private void OnReconnectedToPhoton()
    {
        Debug.Log("Reconnected To Photon. Loading Lobby");
        GameManager.Instance.LoadLobby(Enums.LobbySpawn.Starting);
    }

    private void OnFailedToReconnect(string error)
    {
        Debug.LogError("Failed to Reconnect: " + error);
        _reconnectingOverlay.SetActive(false);
    }

    protected virtual void Update()
    {
        AnimateMessageText();
    }

    private void AnimateMessageText()
    {
        _messageTimer += Time.deltaTime;

        // Every 0.4 seconds the counter advances. Values 2 and 3 append a dot, and 4 resets the
        // text to one dot and the counter to 1, so after the first reset the text cycles through
        // one to three dots.
        if (_messageTimer >= 0.4f)
        {
            _currentMessageDots++;

            if (_currentMessageDots > 3)
            {
                _reconnectingText.text = RECONNECTING_TEXT + ".";
                _currentMessageDots = 1;
            }
            else
            {
                _reconnectingText.text = _reconnectingText.text + ".";
            }

            _messageTimer = 0f;
        }
    }
}
