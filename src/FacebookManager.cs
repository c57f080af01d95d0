using System;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Manages Facebook functionality
/// </summary>
public static class FacebookManager
{

	#region Events
	private static event Action<string> _facebookLoginSuccessful;

	public static event Action<string> FacebookLoginSuccessful
	{
		add { _facebookLoginSuccessful += value; }
		remove { _facebookLoginSuccessful -= value; }
	}

	private static event Action _facebookLoginFailed;

	public static event Action FacebookLoginFailed
	{
		add { _facebookLoginFailed += value; }
		remove { _facebookLoginFailed -= value; }
	}

	private static void RaiseFacebookLoginFailed()
	{
		if (_facebookLoginFailed != null)
		{
			_facebookLoginFailed();
		}
	}

	#endregion

	public static void Init()
	{
		if (!FB.IsInitialized)
		{
			// Skipping this when already initialized keeps the SDK from being initialized twice.
			FB.Init(OnFacebookInitialized, null, null);
		}
	}

	private static void OnFacebookInitialized()
	{
		Debug.Log("Facebook Initialized");
	}

	/// <summary>
	/// Logs the user into Facebook and requests a token and gets the user's Facebook ID
	/// </summary>
	public static void Login()
	{
		if (FB.IsInitialized)
		{
			FB.LogInWithReadPermissions(null, OnFacebookLoggedIn);
		}
		else
		{
			// Login itself is the init callback, so the login retries once initialization
			// finishes.
			FB.Init(Login, null);
		}
	}

	private static void OnFacebookLoggedIn(ILoginResult result)
	{
		// Verify that access token and result came back
		if (
			AccessToken.CurrentAccessToken == null ||
			string.IsNullOrEmpty(AccessToken.CurrentAccessToken.UserId))
		{
			RaiseFacebookLoginFailed();
		}
		else
		{
			// Check to see if there were any errors
			if (result == null || string.IsNullOrEmpty(result.Error))
			{
				// Successful login
				// Store the user's Facebook ID
				UserManager.CurrentUser.FacebookId = AccessToken.CurrentAccessToken.UserId;
				Debug.Log("Facebook Auth Complete!");
				if (_facebookLoginSuccessful != null)
				{
					// Subscribers receive the access token string, not the user id.
					_facebookLoginSuccessful(AccessToken.CurrentAccessToken.TokenString);
				}
			}
			else
			{
				Debug.LogError(string.Format("Facebook Auth Failed: {0}\n{1}", result.Error, result.RawResult));
				RaiseFacebookLoginFailed();
			}
		}
	}
}
