/*
 * Static front for a PlayFabLogin instance that remembers which login method was last tried and
 * saves its name once a login succeeds. Each public event forwards subscriptions to the proxy's
 * event, so subscribers hear the proxy directly. Init must run before any login: it creates the
 * persistent setting and hooks the proxy's login and account events, removing them first so
 * repeated calls don't add duplicate handlers. Each login call records its method in memory before
 * handing off to the proxy; link, unlink and recovery calls leave it unchanged.
 */
using System;
using UnityEngine;

public static class LoginManager
{
    /// <summary>
    /// Set before each login attempt, so after a failure it names the method that failed; before
    /// any attempt it holds the enum's default value.
    /// </summary>
    private static LoginMethod _lastLoginMethodType;
    /// <summary>
    /// Null until Init runs, so a successful login before Init would throw in RaiseLoginSucceeded.
    /// </summary>
    private static PersistentString _lastLoginMethodName;

    public static LoginMethod LastLoginMethod
    {
        get  { return _lastLoginMethodType; } 
    }

    public static string UserId { get { return _loginProxy.UserId; } }
    public static string SessionTicket { get { return _loginProxy.SessionTicket; } }

    /// <summary>
    /// These events keep no handler list of their own; adding and removing act on the proxy's
    /// event, so handlers receive the proxy's arguments.
    /// </summary>
    public static event Action<string> UserLoginSucceeded
    {
        add { _loginProxy.UserLoginSucceeded += value; }
        remove { _loginProxy.UserLoginSucceeded -= value; }
    }

    public static event Action<string> UserLoginFailed
    {
        add { _loginProxy.UserLoginFailed += value; }
        remove { _loginProxy.UserLoginFailed -= value; }
    }

    public static event Action UserAccountCreationSucceeded
    {
        add { _loginProxy.UserAccountCreationSucceeded += value; }
        remove { _loginProxy.UserAccountCreationSucceeded -= value; }
    }

    public static event Action<string> UserAccountCreationFailed
    {
        add { _loginProxy.UserAccountCreationFailed += value; }
        remove { _loginProxy.UserAccountCreationFailed -= value; }
    }

    public static event Action AddUsernamePasswordSucceeded
    {
        add { _loginProxy.AddUsernamePasswordSucceeded += value; }
        remove { _loginProxy.AddUsernamePasswordSucceeded -= value; }
    }

    public static event Action<string> AddUsernamePasswordFailed
    {
        add { _loginProxy.AddUsernamePasswordFailed += value; }
        remove { _loginProxy.AddUsernamePasswordFailed -= value; }
    }

    public static event Action LinkSeamlessAcountSucceeded
    {
        add { _loginProxy.LinkSeamlessAccountSucceeded += value; }
        remove { _loginProxy.LinkSeamlessAccountSucceeded -= value; }
    }

    public static event Action<string> LinkSeamlessAcountFailed
    {
        add { _loginProxy.LinkSeamlessAcountFailed += value; }
        remove { _loginProxy.LinkSeamlessAcountFailed -= value; }
    }

    public static event Action UnlinkSeamlessAccountSucceeded
    {
        add { _loginProxy.UnlinkSeamlessAccountSucceeded += value; }
        remove { _loginProxy.UnlinkSeamlessAccountSucceeded -= value; }
    }

    public static event Action<string> UnlinkSeamlessAccountFailed
    {
        add { _loginProxy.UnlinkSeamlessAccountFailed += value; }
        remove { _loginProxy.UnlinkSeamlessAccountFailed -= value; }
    }

    public static event Action SendAccountRecoveryEmailSucceeded
    {
        add { _loginProxy.SendAccountRecoveryEmailSucceeded += value; }
        remove { _loginProxy.SendAccountRecoveryEmailSucceeded -= value; }
    }

    public static event Action<string> SendAccountRecoveryEmailFailed
    {
        add { _loginProxy.SendAccountRecoveryEmailFailed += value; }
        remove { _loginProxy.SendAccountRecoveryEmailFailed -= value; }
    }

	public static bool IsLoggedIn
	{
		get { return _loginProxy.IsLoggedIn; }
	}

    /// <summary>
    /// Subscribe to this before any login attempt
    /// </summary>
    public static void Init()
    {
        // Removing handlers that were never added does nothing, which lets Init run more than once
        // without adding duplicate handlers.
        _loginProxy.UserLoginSucceeded      -= RaiseLoginSucceeded;
        _loginProxy.UserLoginFailed         -= RaiseLoginFailed;
        _loginProxy.UserAccountCreationSucceeded    -= HandleAccountCreationSucceeded;
        _loginProxy.UserAccountCreationFailed       -= RaiseAccountCreationFailed;

        // Created with an empty default under the key "LastLoginMethod"; RaiseLoginSucceeded
        // writes the last method's name into it.
        _lastLoginMethodName = new PersistentString("LastLoginMethod", string.Empty);

        _loginProxy.UserLoginSucceeded              += RaiseLoginSucceeded;
        _loginProxy.UserLoginFailed                 += RaiseLoginFailed;
        _loginProxy.UserAccountCreationSucceeded    += HandleAccountCreationSucceeded;
        _loginProxy.UserAccountCreationFailed       += RaiseAccountCreationFailed;
    }

    private static void RaiseLoginSucceeded( string userId )
    {
        // Saves the method chosen by the login call that just succeeded, for example "Steam" after
        // LoginWithSteam.
        _lastLoginMethodName.Value = _lastLoginMethodType.ToString();
    }

    private static void RaiseLoginFailed( string error )
    {

    }

    private static void HandleAccountCreationSucceeded()
    {
    }

    private static void RaiseAccountCreationFailed(string error)
    {
    }

    public static void LoginSeamlessly( bool createAccount )
    {
        _lastLoginMethodType = LoginMethod.DeviceID;
        _loginProxy.LoginSeamlessly( createAccount );
    }

    public static void Login(string username, string password)
    {
        _lastLoginMethodType = LoginMethod.Playfab;
        _loginProxy.Login(username, password);
    }

    public static void LoginWithSteam()
    {
        _lastLoginMethodType = LoginMethod.Steam;
        // The Steam session ticket is fetched first and passed to the proxy.
        string ticket = SteamAbstractionLayer.GetAuthSessionTicket();
        _loginProxy.LoginWithSteam(ticket);
    }

    public static void LoginWithEmail(string email, string password)
    {
        _lastLoginMethodType = LoginMethod.Email;
        _loginProxy.LoginWithEmail(email, password);
    }

	public static void LoginWithFacebook()
	{
		_lastLoginMethodType = LoginMethod.Facebook;
		_loginProxy.LoginWithFacebook ();
	}

    public static void LinkEmailAccount(string email, string password)
    {
        // Links email credentials to the signed-in account; the recorded last login method is not
        // changed.
        _loginProxy.LinkEmailAccount(email, password);
    }

    public static void LinkSeamlessAccount()
    {
        _loginProxy.LinkSeamlessAccount();
    }

    public static void UnlinkSeamlessAccount()
    {
        _loginProxy.UnlinkSeamlessAccount();
    }

	public static void CreateAccount(string password, string email, string username = "")
    {
        // A username marks a PlayFab-style account, while without one the account is email-only;
        // the recorded method follows that choice.
        if ( !string.IsNullOrEmpty( username ) )
        {
            _lastLoginMethodType = LoginMethod.Playfab;
        }
        else
        {
            _lastLoginMethodType = LoginMethod.Email;
        }
		_loginProxy.CreateAccount(password, email, username);
	}

	public static void SendAccountRecoveryEmail(string email)
	{
        _loginProxy.SendAccountRecoveryEmail(email);
	}

    /// <summary>
    /// The static initializer creates the proxy before any member uses it, so every property and
    /// event above reaches the same instance.
    /// </summary>
    private static PlayFabLogin _loginProxy = new PlayFabLogin();
}
