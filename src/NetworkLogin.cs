/*
 * Declares the login contract: a caller starts a login or account creation with one of the methods
 * and learns the result later from the paired succeeded or failed event, with failures carrying a
 * string; IsLoggedIn reports the current state.
 */
using System;

public abstract class NetworkLogin
{
    #region Abstract Properties
    public abstract bool IsLoggedIn { get; }
    #endregion

    #region Abstract Functions
    public abstract void LoginSeamlessly(bool createAccount);
    public abstract void Login(string username, string password);
    public abstract void LoginWithEmail(string email, string password);
    public abstract void CreateAccount(string password, string email, string username = "");
    #endregion

    #region Callback Properties
    public abstract event Action<string> UserLoginSucceeded;
    public abstract event Action<string> UserLoginFailed;

    public abstract event Action UserAccountCreationSucceeded;
    public abstract event Action<string> UserAccountCreationFailed;
    #endregion
}
