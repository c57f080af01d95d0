using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The game's start, in the first scene "Bootloader". It sets the static managers going once per
/// run, shows the age gate until the age has been verified, then logs in: at once with the device
/// when the last login used it, otherwise through the account popup. A reason passed to
/// SceneLoader.LoadBootloader is shown, and then the player chooses how to go on.
/// </summary>
public class Bootloader : MonoBehaviour
{
    private const string AGE_VERIFIED_KEY = "AgeVerified";
    private const string LAST_LOGIN_METHOD_KEY = "LastLoginMethod";

    [SerializeField] private UIAgeGate _ageGate = default;
    [SerializeField] private UIAccountSelection _accountSelection = default;
    [SerializeField] private ToggledUI _loginFailedPopup = default;
    [SerializeField] private TextMeshProUGUI _loginFailedMessage = default;
    [SerializeField] private BasePopup _reasonPopup = default;

    /// <summary>
    /// Static, so coming back to this scene does not set the managers going a second time.
    /// </summary>
    private static bool _managersInitialized = false;

    private bool _userPropertiesFilled = false;
    private bool _customDataLoaded = false;
    private bool _loginComplete = false;


    #region UnityFunctions

    private void Awake()
    {
        InitManagers();

        LoginManager.UserLoginFailed += HandleUserLoginFailed;
        UserManager.UserPropertiesFilled += HandleUserPropertiesFilled;
        UserManager.CustomDataFetchSucceeded += HandleCustomDataFetchSucceeded;
    }

    private void Start()
    {
        if (!string.IsNullOrEmpty(SceneLoader.BootloaderReason))
        {
            _reasonPopup.Display(SceneLoader.BootloaderReason);
        }

        if (PlayerPrefsManager.GetBool(AGE_VERIFIED_KEY))
        {
            _ageGate.gameObject.SetActive(false);
            BeginLogin();
        }
        else
        {
            _ageGate.AgeVerificationPassed += HandleAgeVerificationPassed;
            _ageGate.gameObject.SetActive(true);
            _ageGate.Show();
        }
    }

    private void OnDestroy()
    {
        LoginManager.UserLoginFailed -= HandleUserLoginFailed;
        UserManager.UserPropertiesFilled -= HandleUserPropertiesFilled;
        UserManager.CustomDataFetchSucceeded -= HandleCustomDataFetchSucceeded;
        _ageGate.AgeVerificationPassed -= HandleAgeVerificationPassed;
    }

    #endregion UnityFunctions


    #region PrivateFunctions

    /// <summary>
    /// LoginManager comes first, so its handlers are on the login proxy before anything else
    /// subscribes; UserManager comes before any login, because it replaces CurrentUser, which a
    /// login writes to.
    /// </summary>
    private static void InitManagers()
    {
        if (_managersInitialized)
        {
            return;
        }
        _managersInitialized = true;

        LoginManager.Init();
        UserManager.Init();
        ConfigDataManager.Init();
        CloudCodeManager.Init();
        UserStatisticsManager.Init();
        // Before any login: PlayerInfoManager must be listening when the statistics arrive.
        _ = PlayerInfoManager.Instance;
        FacebookManager.Init();
        ToggledUIManager.Init();
        // Before any login: EquipmentManager must be listening when the custom data arrives.
        CurrencyManager.Init();
        UserInventoryManager.Init();
        DLCManager.Init();
        EquipmentManager.Init();
        TitleNewsManager.Init();
        MatchMakingManager.Init();
        IAPManager.Instance.Initialize();
    }

    /// <summary>
    /// The device has an account when the last successful login used it. After a return with a
    /// reason the player chooses, so a failing step cannot send the game round in a loop.
    /// </summary>
    private void BeginLogin()
    {
        string lastLoginMethod = new PersistentString(LAST_LOGIN_METHOD_KEY, string.Empty).Value;
        if (lastLoginMethod == LoginMethod.DeviceID.ToString() && string.IsNullOrEmpty(SceneLoader.BootloaderReason))
        {
            LoginManager.LoginSeamlessly(false);
        }
        else
        {
            _accountSelection.ForceShowPopup();
        }
    }

    private void HandleAgeVerificationPassed()
    {
        _ageGate.AgeVerificationPassed -= HandleAgeVerificationPassed;
        PlayerPrefsManager.SaveValue(AGE_VERIFIED_KEY, true);
        PlayerPrefs.Save();
        _ageGate.gameObject.SetActive(false);
        BeginLogin();
    }

    private void HandleUserLoginFailed(string error)
    {
        _loginFailedMessage.text = error;
        _loginFailedPopup.Show(true);
    }

    private void HandleUserPropertiesFilled()
    {
        _userPropertiesFilled = true;
        TryCompleteLogin();
    }

    private void HandleCustomDataFetchSucceeded(Dictionary<string, string> customData)
    {
        _customDataLoaded = true;
        TryCompleteLogin();
    }

    /// <summary>
    /// Goes on once the player has a valid display name and the custom data has arrived, in
    /// either order.
    /// </summary>
    private void TryCompleteLogin()
    {
        if (_loginComplete || !_userPropertiesFilled || !_customDataLoaded)
        {
            return;
        }
        _loginComplete = true;

        Debug.Log("Login complete");
        ProfileManager.Instance.LoadProfiles();
        Snails.GameManager.Instance.LoadLobby(Enums.LobbySpawn.Starting);
    }

    #endregion PrivateFunctions
}
