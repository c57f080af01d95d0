using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The account popup: the player signs in with this device, a username or an email and a password,
/// Steam or Facebook, creates an account (email and password, username optional) or asks for a
/// recovery email. Each button hands on to LoginManager; the results come back through its events.
/// </summary>
public class UIAccountSelection : MonoBehaviour
{
    [SerializeField] private ToggledUI _toggledUI = default;
    [SerializeField] private InputField _usernameInputField = default;
    [SerializeField] private InputField _emailInputField = default;
    [SerializeField] private InputField _passwordInputField = default;
    [SerializeField] private Button _deviceLoginButton = default;
    [SerializeField] private Button _usernameLoginButton = default;
    [SerializeField] private Button _emailLoginButton = default;
    [SerializeField] private Button _steamLoginButton = default;
    [SerializeField] private Button _facebookLoginButton = default;
    [SerializeField] private Button _createAccountButton = default;
    [SerializeField] private Button _recoveryEmailButton = default;
    [SerializeField] private TextMeshProUGUI _feedback = default;


    #region UnityFunctions

    private void Awake()
    {
        _deviceLoginButton.onClick.AddListener(OnDeviceLoginClicked);
        _usernameLoginButton.onClick.AddListener(OnUsernameLoginClicked);
        _emailLoginButton.onClick.AddListener(OnEmailLoginClicked);
        _steamLoginButton.onClick.AddListener(LoginManager.LoginWithSteam);
        _facebookLoginButton.onClick.AddListener(LoginManager.LoginWithFacebook);
        _createAccountButton.onClick.AddListener(OnCreateAccountClicked);
        _recoveryEmailButton.onClick.AddListener(OnRecoveryEmailClicked);

        LoginManager.UserLoginSucceeded += HandleUserLoginSucceeded;
        LoginManager.UserLoginFailed += ShowFeedback;
        LoginManager.UserAccountCreationFailed += ShowFeedback;
        LoginManager.SendAccountRecoveryEmailSucceeded += HandleRecoveryEmailSent;
        LoginManager.SendAccountRecoveryEmailFailed += ShowFeedback;
    }

    /// <summary>
    /// LoginManager's events are static, so they are removed to stop them reaching a destroyed popup.
    /// </summary>
    private void OnDestroy()
    {
        LoginManager.UserLoginSucceeded -= HandleUserLoginSucceeded;
        LoginManager.UserLoginFailed -= ShowFeedback;
        LoginManager.UserAccountCreationFailed -= ShowFeedback;
        LoginManager.SendAccountRecoveryEmailSucceeded -= HandleRecoveryEmailSent;
        LoginManager.SendAccountRecoveryEmailFailed -= ShowFeedback;
    }

    #endregion UnityFunctions


    #region PublicFunctions

    /// <summary>
    /// Forced, so the popup opens even when the UI on top prevents others opening.
    /// </summary>
    public void ForceShowPopup()
    {
        _toggledUI.Show(true);
    }

    #endregion PublicFunctions


    #region PrivateFunctions

    private void OnDeviceLoginClicked()
    {
        // A device without an account gets one.
        LoginManager.LoginSeamlessly(true);
    }

    private void OnUsernameLoginClicked()
    {
        LoginManager.Login(_usernameInputField.text, _passwordInputField.text);
    }

    private void OnEmailLoginClicked()
    {
        LoginManager.LoginWithEmail(_emailInputField.text, _passwordInputField.text);
    }

    private void OnCreateAccountClicked()
    {
        // An empty username makes an email-only account.
        LoginManager.CreateAccount(_passwordInputField.text, _emailInputField.text, _usernameInputField.text);
    }

    private void OnRecoveryEmailClicked()
    {
        LoginManager.SendAccountRecoveryEmail(_emailInputField.text);
    }

    private void HandleUserLoginSucceeded(string userId)
    {
        _passwordInputField.text = string.Empty;
        _feedback.text = string.Empty;
        _toggledUI.Hide();
    }

    private void HandleRecoveryEmailSent()
    {
        ShowFeedback("A recovery email has been sent to " + _emailInputField.text);
    }

    private void ShowFeedback(string message)
    {
        _feedback.text = message;
    }

    #endregion PrivateFunctions
}
