using PlayFab;
using PlayFab.ClientModels;
using System;
using Utils;

/// <summary>
/// PlayFab sign-in for every supported provider. Success is only reported once a Photon token has
/// also been fetched, so UserLoginSucceeded means the player can connect to Photon too.
/// </summary>
public class PlayFabLogin : OwrNetworkLogin
{
    private string _playFabID;

    /// <summary>
    /// Returns this clients PlayFab ID
    /// </summary>
    override public string UserId
    {
        get { return _playFabID; }
    }

    /// <summary>
    /// Returns this clients PlayFab session ticket
    /// </summary>
    override public string SessionTicket { get; protected set; }

    /// <summary>
    /// Event raised when the user has successfully logged in or created a new account
    /// </summary>
    override public event Action<string> UserLoginSucceeded
    {
        add { _userLoginSucceeded += value; }
        remove { _userLoginSucceeded -= value; }
    }
    private event Action<string> _userLoginSucceeded;

    /// <summary>
    /// Event raised when the user fails to login
    /// </summary>
    override public event Action<string> UserLoginFailed
    {
        add { _userLoginFailed += value; }
        remove { _userLoginFailed -= value; }
    }
    private event Action<string> _userLoginFailed;

    /// <summary>
    /// Event raised when a new account has been created.
    /// </summary>
    override public event Action UserAccountCreationSucceeded
    {
        add { _userAccountCreated += value; }
        remove { _userAccountCreated -= value; }
    }
    private event Action _userAccountCreated;

    /// <summary>
    /// Event raised when a new account creation has failed.
    /// </summary>
    override public event Action<string> UserAccountCreationFailed
    {
        add { _userAccountCreationFailed += value; }
        remove { _userAccountCreationFailed -= value; }
    }
    private event Action<string> _userAccountCreationFailed;

    /// <summary>
    /// Event raised when the add username password api call has succeeded
    /// </summary>
    public event Action AddUsernamePasswordSucceeded
    {
        add { _addUsernamePasswordSucceeded += value; }
        remove { _addUsernamePasswordSucceeded -= value; }
    }
    private event Action _addUsernamePasswordSucceeded;

    /// <summary>
    /// Event raised when the add username password api call has failed.
    /// </summary>
    public event Action<string> AddUsernamePasswordFailed
    {
        add { _addUsernamePasswordFailed += value; }
        remove { _addUsernamePasswordFailed -= value; }
    }
    private event Action<string> _addUsernamePasswordFailed;

    /// <summary>
    /// Event raised when the link seamless account api call has succeeded
    /// </summary>
    public event Action LinkSeamlessAccountSucceeded
    {
        add { _linkSeamlessAccountSucceeded += value; }
        remove { _linkSeamlessAccountSucceeded -= value; }
    }
    private event Action _linkSeamlessAccountSucceeded;

    /// <summary>
    /// Event raised when the link seamless account api call has failed.
    /// </summary>
    public event Action<string> LinkSeamlessAcountFailed
    {
        add { _linkSeamlessAcountFailed += value; }
        remove { _linkSeamlessAcountFailed -= value; }
    }
    private event Action<string> _linkSeamlessAcountFailed;

    /// <summary>
    /// Event raised when the unlink seamless account api call has succeeded
    /// </summary>
    public event Action UnlinkSeamlessAccountSucceeded
    {
        add { _unlinkSeamlessAccountSucceeded += value; }
        remove { _unlinkSeamlessAccountSucceeded -= value; }
    }
    private event Action _unlinkSeamlessAccountSucceeded;
    void RaiseUnlinkSeamlessAccountSucceeded()
    {
        if (_unlinkSeamlessAccountSucceeded != null)
        {
            _unlinkSeamlessAccountSucceeded();
        }
    }

    /// <summary>
    /// Event raised when the unlink seamless account api call has failed.
    /// </summary>
    public event Action<string> UnlinkSeamlessAccountFailed
    {
        add { _unlinkSeamlessAccountFailed += value; }
        remove { _unlinkSeamlessAccountFailed -= value; }
    }
    private event Action<string> _unlinkSeamlessAccountFailed;
    void RaiseUnlinkSeamlessAccountFailed(string error)
    {
        if (_unlinkSeamlessAccountFailed != null)
        {
            _unlinkSeamlessAccountFailed(error);
        }
    }

    /// <summary>
    /// Event raised when the send account recovery email api call has succeeded.
    /// </summary>
    public event Action SendAccountRecoveryEmailSucceeded
    {
        add { _sendAccountRecoveryEmailSucceeded += value; }
        remove { _sendAccountRecoveryEmailSucceeded -= value; }
    }
    private event Action _sendAccountRecoveryEmailSucceeded;

    /// <summary>
    /// Event raised when the send account recovery email api call has failed.
    /// </summary>
    public event Action<string> SendAccountRecoveryEmailFailed
    {
        add { _sendAccountRecoveryEmailFailed += value; }
        remove { _sendAccountRecoveryEmailFailed -= value; }
    }
    private event Action<string> _sendAccountRecoveryEmailFailed;

    void RaiseSendAccountRecoveryEmailSucceeded()
    {
        if (_sendAccountRecoveryEmailSucceeded != null)
        {
            _sendAccountRecoveryEmailSucceeded();
        }
    }

    void RaiseSendAccountRecoveryEmailFailed(string error)
    {
        if (_sendAccountRecoveryEmailFailed != null)
        {
            _sendAccountRecoveryEmailFailed(error);
        }
    }

    /// <summary>
    /// Returns true if the cached PlayFab client API calls have a valid user
    /// </summary>
    override public bool IsLoggedIn
    {
        get
        {
            // Asks the PlayFab SDK directly rather than checking _playFabID, which a failed Photon
            // token step can leave set.
            return PlayFabClientAPI.IsClientLoggedIn();
        }
    }

    #region Login APIs

    /// <summary>
    /// Uses the device identifier as the Android device id; with createAccount false, a device that
    /// isn't yet linked fails with AccountNotFound.
    /// </summary>
    public override void LoginSeamlessly(bool createAccount)
    {
        LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest
        {
            TitleId = PlayFabSettings.TitleId,
            CreateAccount = createAccount,
            AndroidDeviceId = UnityEngine.SystemInfo.deviceUniqueIdentifier,
            // Get user account info
            InfoRequestParameters = GetLoginParams()
        };

        PlayFabClientAPI.LoginWithAndroidDeviceID(request, HandleLogin, HandleLoginError);
    }

    public override void LoginWithSteam(string ticket)
    {
        LoginWithSteamRequest request = new LoginWithSteamRequest
        {
            TitleId = PlayFabSettings.TitleId,
            SteamTicket = ticket,
            CreateAccount = true,

            //get user account info
            InfoRequestParameters = GetLoginParams()
        };
        // Steam and Facebook logins always create an account on first use.
        PlayFabClientAPI.LoginWithSteam(request, HandleLogin, HandleLoginError, null, null);
    }

    public override void Login(string username, string password)
    {
        PlayFabClientAPI.LoginWithPlayFab(
            new LoginWithPlayFabRequest
            {
                Username = username,
                Password = password,
                TitleId = PlayFabSettings.TitleId,

                //get user account info
                InfoRequestParameters = GetLoginParams()
            },
            HandleLogin,
            HandleLoginError);
    }

    public override void LoginWithEmail(string email, string password)
    {
        PlayFabClientAPI.LoginWithEmailAddress(
            new LoginWithEmailAddressRequest
            {
                Email = email,
                Password = password,
                TitleId = PlayFabSettings.TitleId,

                //get user account info
                InfoRequestParameters = GetLoginParams()
            },
            HandleLogin,
            HandleLoginError);
    }

    /// <summary>
    /// Calls into the FacebookManager login and connects the user to playfab on login success
    /// </summary>
    public void LoginWithFacebook()
    {
        // The handlers are subscribed per attempt and both are removed again on either outcome, so
        // repeated calls don't stack duplicate callbacks.
        FacebookManager.FacebookLoginSuccessful += OnFacebookLoginSuccessful;
        FacebookManager.FacebookLoginFailed += OnFacebookLoginFailed;

        FacebookManager.Login();
    }

    /// <summary>
    /// Called when Facebook successfully logs the user in
    /// </summary>
    void OnFacebookLoginSuccessful(string accessToken)
    {
        FacebookManager.FacebookLoginSuccessful -= OnFacebookLoginSuccessful;
        FacebookManager.FacebookLoginFailed -= OnFacebookLoginFailed;

        PlayFabClientAPI.LoginWithFacebook(
            new LoginWithFacebookRequest
            {
                AccessToken = accessToken,
                CreateAccount = true,
                TitleId = PlayFab.PlayFabSettings.TitleId,

                //get user account info
                InfoRequestParameters = GetLoginParams()
            },
            HandleLogin, 
            HandleLoginError);
    }

    /// <summary>
    /// Called when Facebook fails to log the user in
    /// </summary>
    void OnFacebookLoginFailed()
    {
        FacebookManager.FacebookLoginSuccessful -= OnFacebookLoginSuccessful;
        FacebookManager.FacebookLoginFailed -= OnFacebookLoginFailed;

        if (_userLoginFailed != null)
        {
            _userLoginFailed("Unable to login to Facebook");
        }
    }

    /// <summary>
    /// Links a classic account to the player's PlayFab account
    /// </summary>
    public override void LinkEmailAccount(string email, string password)
    {
        // The current user's gamer tag becomes the PlayFab username, so CurrentUser must be set
        // before this call.
        PlayFabClientAPI.AddUsernamePassword(
            new AddUsernamePasswordRequest
            {
                Email = email,
                Password = password,
                Username = UserManager.CurrentUser.GamerTag
            },
            HandleAddUsernamePasswordSucceeded,
            HandleAddUsernamePasswordFailed);

        // Runs at the same time as AddUsernamePassword, not after it, so the contact email is sent
        // even if linking fails; its outcome is only logged.
        AddOrUpdateContactEmail(email);
    }

    /// <summary>
    /// Links a seamless account to the player's PlayFab account
    /// </summary>
    public void LinkSeamlessAccount()
    {
        LinkAndroidDeviceIDRequest request = new LinkAndroidDeviceIDRequest {
            AndroidDeviceId = UnityEngine.SystemInfo.deviceUniqueIdentifier,
            ForceLink = false
        };

        PlayFabClientAPI.LinkAndroidDeviceID(request, (r) => HandleAccountLinked(), HandleAccountLinkFailed);
    }

    /// <summary>
    /// Unlinks the seamless account from the logged in player account
    /// </summary>
    public void UnlinkSeamlessAccount()
    {
        UnlinkAndroidDeviceIDRequest request = new UnlinkAndroidDeviceIDRequest
        {
            AndroidDeviceId = UnityEngine.SystemInfo.deviceUniqueIdentifier
        };

        PlayFabClientAPI.UnlinkAndroidDeviceID(request, (r) => RaiseUnlinkSeamlessAccountSucceeded(), (e) => RaiseUnlinkSeamlessAccountFailed(e.ErrorMessage));
    }

    /// <summary>
    /// Sends an Account Recovery email that contains a link to reset the account's password
    /// </summary>
    public void SendAccountRecoveryEmail(string email)
    {
        SendAccountRecoveryEmailRequest request = new SendAccountRecoveryEmailRequest
        {
            Email = email,
            TitleId = PlayFabSettings.TitleId
        };

        PlayFabClientAPI.SendAccountRecoveryEmail(request, (r) => RaiseSendAccountRecoveryEmailSucceeded(), (e) => RaiseSendAccountRecoveryEmailFailed(e.ErrorMessage));
    }

    private void AddOrUpdateContactEmail(string email)
    {
        AddOrUpdateContactEmailRequest request = new AddOrUpdateContactEmailRequest { EmailAddress = email };
        PlayFabClientAPI.AddOrUpdateContactEmail(request,
        result => { UnityEngine.Debug.Log("Successfully Added Contact Email"); },
        error => { UnityEngine.Debug.Log("Failed to add Contact Email - " + error.ErrorMessage); });
    }

    #endregion Login APIs

    /// <summary>
    /// Asks only for account info, which HandleLogin needs to read the username.
    /// </summary>
    private GetPlayerCombinedInfoRequestParams GetLoginParams()
    {
        GetPlayerCombinedInfoRequestParams returnParams = new GetPlayerCombinedInfoRequestParams();
        returnParams.GetUserAccountInfo = true;

        return returnParams;
    }

    private void HandleAccountLinked()
    {
        if (_linkSeamlessAccountSucceeded != null)
        {
            _linkSeamlessAccountSucceeded();
        }
    }

    private void HandleAccountLinkFailed(PlayFabError playFabError)
    {
        if (_linkSeamlessAcountFailed != null)

        {
            _linkSeamlessAcountFailed(playFabError.ErrorMessage);
        }
    }

    #region Handle Login Responses

    /// <summary>
    /// The server responded with a successful login or account creation
    /// </summary>
    private void HandleLogin(LoginResult result)
    {
        // The id and ticket are stored before anything is raised, so handlers can already read
        // UserId and SessionTicket.
        _playFabID = result.PlayFabId;
        SessionTicket = result.SessionTicket;

        // Account creation is reported before login success; login success waits for the Photon
        // token.
        if (result.NewlyCreated && _userAccountCreated != null)
        {
            _userAccountCreated();
        }

        // The player counts as having a universal account when the PlayFab account has a username,
        // so a device-only account is false.
        UserManager.CurrentUser.HasUniversalAccount = !String.IsNullOrEmpty(result.InfoResultPayload.AccountInfo.Username);

        // Login isn't reported yet; UserLoginSucceeded or UserLoginFailed follows once the Photon
        // token request finishes.
        RequestPhotonAuthenticationToken();
    }

    private void HandleAddUsernamePasswordSucceeded(AddUsernamePasswordResult result)
    {
        UserManager.CurrentUser.HasUniversalAccount = true;
        // The flag is set locally first, so it is true even before the refreshed user info
        // arrives.
        UserManager.FetchUserInfo();
        if (_addUsernamePasswordSucceeded != null)
        {
            _addUsernamePasswordSucceeded();
        }
    }

    private void HandleAddUsernamePasswordFailed(PlayFabError error)
    {
        if (_addUsernamePasswordFailed != null)
        {
            _addUsernamePasswordFailed(error.ErrorMessage);
        }
       
    }

    private void RequestPhotonAuthenticationToken()
    {
        GetPhotonAuthenticationTokenRequest request = new GetPhotonAuthenticationTokenRequest();
        // This must be the Photon application id used by the title; the token is only accepted by
        // that application.
        request.PhotonApplicationId = "YOUR_PHOTON_APP_ID";
        PlayFabClientAPI.GetPhotonAuthenticationToken(request, HandleGetPhotonAuthenticationToken, HandleGetPhotonAuthenticationTokenError);
    }

    private void HandleGetPhotonAuthenticationToken(GetPhotonAuthenticationTokenResult result)
    {
        // The token is stored before raising success, so subscribers can connect to Photon
        // straight away.
        PhotonConnectionManager.Instance.PhotonCustomAuthenticationToken = result.PhotonCustomAuthenticationToken;
        if (_userLoginSucceeded != null)
        {
            _userLoginSucceeded(_playFabID);
        }
    }

    private void HandleGetPhotonAuthenticationTokenError(PlayFabError error)
    {
        if (_userLoginFailed != null)
        {
            _userLoginFailed(error.ErrorMessage);
        }

        PlayFabLogger.LogPlayFabError(error);
    }


    private void HandleGetCloudScriptURLError(PlayFabError error)
    {
        if (_userLoginFailed != null)
        {
            _userLoginFailed(error.ErrorMessage);
        }

        PlayFabLogger.LogPlayFabError(error);
    }
	

    private void HandleLoginError(PlayFabError error)
    {
        string errorMessage;
        // Banned and not-found errors are sent as fixed code names so callers can branch on them;
        // all other errors pass on the server message.
        if (error.Error == PlayFabErrorCode.AccountBanned)
        {
            errorMessage = error.Error.ToString();
        }
        else if (error.Error == PlayFabErrorCode.AccountNotFound)
        {
            errorMessage = "AccountNotFound";
        }
        else
        {
            errorMessage = error.ErrorMessage;
        }

        if (_userLoginFailed != null)
        {
            _userLoginFailed(errorMessage);
        }

        PlayFabLogger.LogPlayFabError(error);
    }

    private void HandleAccountCreationError(PlayFabError error)
    {
        if (_userAccountCreationFailed != null)
        {
            _userAccountCreationFailed(error.ErrorMessage);
        }

        PlayFabLogger.LogPlayFabError(error);
    }

    #endregion Handle Login Responses

    #region Create Account APIs

    /// <summary>
    /// Giving a username makes PlayFab require both username and email; with an empty username only
    /// the email is needed.
    /// </summary>
    public override void CreateAccount(string password, string email, string username = "")
    {
        RegisterPlayFabUserRequest request = new RegisterPlayFabUserRequest();

        if (string.IsNullOrEmpty(username))
        {
            request.RequireBothUsernameAndEmail = false;
        }
        else
        {
            request.RequireBothUsernameAndEmail = true;
            request.Username = username;
        }

        request.Password = password;
        request.Email = email;
        request.TitleId = PlayFabSettings.TitleId;

        PlayFabClientAPI.RegisterPlayFabUser(request, HandleRegisterPlayfabUser, HandleAccountCreationError);
    }

    private void HandleRegisterPlayfabUser(RegisterPlayFabUserResult result)
    {
        _playFabID = result.PlayFabId;
        SessionTicket = result.SessionTicket;
        if (_userAccountCreated != null)
        {
            _userAccountCreated();
        }
        RequestPhotonAuthenticationToken();
    }

    #endregion Create Account APIs
}
