/*
 * The retry button forces the account selection popup open and then hides this popup through its
 * ToggledUI.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginFailedPopup : MonoBehaviour
{
    [SerializeField] private Button _retryButton = default;
    [SerializeField] private UIAccountSelection _accountSelectionPopup = default;
    [SerializeField] private ToggledUI _toggledUI = default;

    private void Awake()
    {
        _retryButton.onClick.AddListener(RetryButtonClicked);
    }

    private void RetryButtonClicked()
    {
        _accountSelectionPopup.ForceShowPopup();
        _toggledUI.Hide();
    }
}
