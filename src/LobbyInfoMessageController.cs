/*
 * Fills the text field in Start with the lobbyInfoMessage string from config data.
 */
using Constants;
using TMPro;
using UnityEngine;
using Utils;

public class LobbyInfoMessageController : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _messageText = default;

    private void Start()
    {
        _messageText.text = ConfigDataManager.GetConfigDataString(Enums.ConfigDataKeys.lobbyInfoMessage);
    }
}
