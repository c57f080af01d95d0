/*
 * Wraps PlayFab client calls for display names, account info and custom user data behind
 * NetworkUserDataProxy. Each public method builds a request and hands PlayFab a success handler
 * and an error handler. The handlers turn results into plain values and raise the matching private
 * event, and the error handlers also log the PlayFabError. Events are raised only when something
 * is subscribed, so a call with no listeners does its work silently. Subscribers must attach
 * before calling a method, since results arrive later through callbacks.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// An implementation of NetworkUserDataProxy that uses the PlayFab SDK.
/// </summary>
public class PlayFabUserDataProxy : NetworkUserDataProxy
{
	/// <summary>
	/// Each public event forwards add and remove to a private backing event, so only this class can
	/// raise it.
	/// </summary>
	public override event Action<string> DisplayNameUpdateSucceeded
	{
		add { _displayNameUpdateSucceeded += value; }
		remove { _displayNameUpdateSucceeded -= value; }
	}
	private event Action<string> _displayNameUpdateSucceeded;

	public override event Action<string> DisplayNameUpdateFailed
	{
		add { _displayNameUpdateFailed += value; }
		remove { _displayNameUpdateFailed -= value; }
	}
	private event Action<string> _displayNameUpdateFailed;

	public override event Action DisplayNameUnavailable
	{
		add { _displayNameUnavailable += value; }
		remove { _displayNameUnavailable -= value; }
	}
	private event Action _displayNameUnavailable;

	public override event Action<UserAccountInfo> UserInfoFetchSucceeded
	{
		add { _userInfoFetchSucceeded += value; }
		remove { _userInfoFetchSucceeded -= value; }
	}
	private event Action<UserAccountInfo> _userInfoFetchSucceeded;

	public override event Action<string> UserInfoFetchFailed
	{
		add { _userInfoFetchFailed += value; }
		remove { _userInfoFetchFailed -= value; }
	}
	private event Action<string> _userInfoFetchFailed;

	public override event Action CustomDataUpdateSucceeded
	{
		add { _customDataUpdateSucceeded += value; }
		remove { _customDataUpdateSucceeded -= value; }
	}
	private event Action _customDataUpdateSucceeded;

	public override event Action<string> CustomDataUpdateFailed
	{
		add { _customDataUpdateFailed += value; }
		remove { _customDataUpdateFailed -= value; }
	}
	private event Action<string> _customDataUpdateFailed;

	public override event Action<Dictionary<string, string>> CustomDataFetchSucceeded
	{
		add { _customDataFetchSucceeded += value; }
		remove { _customDataFetchSucceeded -= value; }
	}
	private event Action<Dictionary<string,string>> _customDataFetchSucceeded;

	public override event Action<string> CustomDataFetchFailed
	{
		add { _customDataFetchFailed += value; }
		remove { _customDataFetchFailed -= value; }
	}
	private event Action<string> _customDataFetchFailed;

	public override event Action<Dictionary<string, string>> CustomReadOnlyDataFetchSucceeded
	{
		add { _customReadOnlyDataFetchSucceeded += value; }
		remove { _customReadOnlyDataFetchSucceeded -= value; }
	}
	private event Action<Dictionary<string,string>> _customReadOnlyDataFetchSucceeded;

	public override event Action<string> CustomReadOnlyDataFetchFailed
	{
		add { _customReadOnlyDataFetchFailed += value; }
		remove { _customReadOnlyDataFetchFailed -= value; }
	}
	private event Action<string> _customReadOnlyDataFetchFailed;

	public override void UpdateDisplayName(string desiredDisplayName)
	{
		UpdateUserTitleDisplayNameRequest displayNameRequest = new UpdateUserTitleDisplayNameRequest
		{
			DisplayName = desiredDisplayName
		};
		PlayFab.PlayFabClientAPI.UpdateUserTitleDisplayName(displayNameRequest,
			HandleDisplayNameUpdate, HandleDisplayNameUpdateError);
	}

	private void HandleDisplayNameUpdate(UpdateUserTitleDisplayNameResult result)
	{
		if (_displayNameUpdateSucceeded != null)
		{
			// Raises with the display name from the result, not the requested string.
			_displayNameUpdateSucceeded(result.DisplayName);
		}
	}

	private void HandleDisplayNameUpdateError(PlayFabError error)
	{
		// The failed event fires for every error, including a name collision, so a listener on
		// both events hears about a collision twice.
		if (_displayNameUpdateFailed != null)
		{
			_displayNameUpdateFailed(error.ErrorMessage);
		}

		//error code 1058 signifies a username collision, which could occur often, 
		//so we'd like to be able to handle this case smoothly.
		if (error.Error == PlayFabErrorCode.NameNotAvailable && _displayNameUnavailable != null)
		{
			_displayNameUnavailable();
		}

		Utils.PlayFabLogger.LogPlayFabError(error);
	}

	/// <summary>
	/// Both account lookups share the same handlers, so a listener can't tell from the event which
	/// kind of lookup answered.
	/// </summary>
	public override void FetchUserInfo(string playfabId)
	{
		GetAccountInfoRequest request = new GetAccountInfoRequest
		{
			PlayFabId = playfabId
		};
		PlayFab.PlayFabClientAPI.GetAccountInfo(request, HandleGetUserInfo, HandleGetUserInfoError);
	}

	public override void FetchUserInfoFromDisplayName(string displayName)
	{
		GetAccountInfoRequest request = new GetAccountInfoRequest
		{
			TitleDisplayName = displayName
		};
		PlayFab.PlayFabClientAPI.GetAccountInfo(request, HandleGetUserInfo, HandleGetUserInfoError);
	}

	private void HandleGetUserInfo(GetAccountInfoResult result)
	{
		if (_userInfoFetchSucceeded != null)
		{
			// With no subscribers the result is dropped unchecked. With subscribers, a missing
			// AccountInfo only logs a warning and raises neither success nor failure.
			if (result.AccountInfo != null)
			{
				_userInfoFetchSucceeded(result.AccountInfo);
			}
			else
			{
				Debug.LogWarning("Account info not found when trying to fetch user's info.");
			}
		}
	}

	private void HandleGetUserInfoError(PlayFabError error)
	{
		if (_userInfoFetchFailed != null)
		{
			_userInfoFetchFailed(error.ErrorMessage);
		}

		Utils.PlayFabLogger.LogPlayFabError(error);
	}

	/// <summary>
	/// The defaults write private, game-specific data. Passing isGameSpecific as false routes to
	/// the publisher-side path.
	/// </summary>
	public override void UpdateCustomData(Dictionary<string, string> customData, bool isPublic = false, bool isGameSpecific = true)
	{
		if (isGameSpecific)
		{
			UpdateCustomTitleData(customData, isPublic);
		}
		else
		{
			UpdateCustomPublisherData(customData, isPublic);
		}
	}

	private void UpdateCustomTitleData(Dictionary<string, string> customData, bool isPublic)
	{
		// isPublic maps to the Public permission; otherwise the permission is Private.
		UpdateUserDataRequest request = new UpdateUserDataRequest
		{
			Data = customData,
			Permission = isPublic ? UserDataPermission.Public : UserDataPermission.Private
		};

		// The result object is discarded, so the success event carries no data.
		PlayFab.PlayFabClientAPI.UpdateUserData(request, _ => HandleUpdateCustomData(), HandleUpdateCustomDataError);
	}

	private void UpdateCustomPublisherData(Dictionary<string, string> customData, bool isPublic)
	{
		// Goes through the shared-group data call with the same permission mapping.
		UpdateSharedGroupDataRequest request = new UpdateSharedGroupDataRequest
		{
			Data = customData,
			Permission = isPublic ? UserDataPermission.Public : UserDataPermission.Private
		};

		PlayFab.PlayFabClientAPI.UpdateSharedGroupData(request, _ => HandleUpdateCustomData(), HandleUpdateCustomDataError);
	}

	private void HandleUpdateCustomData()
	{
		if (_customDataUpdateSucceeded != null)
		{
			_customDataUpdateSucceeded();
		}
	}

	private void HandleUpdateCustomDataError(PlayFabError error)
	{
		if (_customDataUpdateFailed != null)
		{
			_customDataUpdateFailed(error.ErrorMessage);
		}

		Utils.PlayFabLogger.LogPlayFabError(error);
	}

	/// <summary>
	/// A null keys list is passed into the request as is.
	/// </summary>
	public override void FetchCustomData(string playfabId, List<string> keys = null)
	{
		var request = new GetUserDataRequest
		{
			PlayFabId = playfabId,
			Keys = keys
		};
		PlayFab.PlayFabClientAPI.GetUserData(request, HandleFetchUserCustomData, HandleFetchUserCustomDataError);
	}

	private void HandleFetchUserCustomData(GetUserDataResult result)
	{
		// Flattens the records into key-to-value strings, then adds PFID from the request that
		// produced this response. A stored PFID key is left unchanged.
		Dictionary<string, string> userData = KeyValueDictionaryFromUserDataResult(result);
		// Tagged with the id this response's own request asked for, as other fetches may be in flight.
		if (!userData.ContainsKey("PFID"))
		{
			userData.Add("PFID", ((GetUserDataRequest)result.Request).PlayFabId);
		}

		if (_customDataFetchSucceeded != null)
		{
			_customDataFetchSucceeded(userData);
		}
	}

	private Dictionary<string, string> KeyValueDictionaryFromUserDataResult(GetUserDataResult result)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		if (result.Data != null)
		{
			foreach (var record in result.Data)
			{
				// Keeps only each record's Value string. result.Data is keyed, so Add meets no
				// duplicates.
				data.Add(record.Key, record.Value.Value);
			}
		}
		return data;
	}

	private void HandleFetchUserCustomDataError(PlayFabError error)
	{
		if (_customDataFetchFailed != null)
		{
			_customDataFetchFailed(error.ErrorMessage);
		}

		Utils.PlayFabLogger.LogPlayFabError(error);
	}

	/// <summary>
	/// Uses the same request type as FetchCustomData but reads through GetUserReadOnlyData, with
	/// its own handlers and events.
	/// </summary>
	public override void FecthCustomReadOnlyData(string playfabId, List<string> keys)
	{
		var request = new GetUserDataRequest
		{
			PlayFabId = playfabId,
			Keys = keys
		};
		PlayFab.PlayFabClientAPI.GetUserReadOnlyData(request, HandleFetchUserCustomReadOnlyData, HandleFetchUserCustomReadOnlyDataError);
	}

	private void HandleFetchUserCustomReadOnlyData(GetUserDataResult result)
	{
		// Tags the data with PFID the same way as the writable-data fetch.
		Dictionary<string, string> userData = KeyValueDictionaryFromUserReadOnlyDataResult(result);
		if (!userData.ContainsKey("PFID"))
		{
			userData.Add("PFID", ((GetUserDataRequest)result.Request).PlayFabId);
		}

		if (_customReadOnlyDataFetchSucceeded != null)
		{
			_customReadOnlyDataFetchSucceeded(userData);
		}
	}

	/// <summary>
	/// Does the same flattening as KeyValueDictionaryFromUserDataResult.
	/// </summary>
	private Dictionary<string, string> KeyValueDictionaryFromUserReadOnlyDataResult(GetUserDataResult result)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		if (result.Data != null)
		{
			foreach (var record in result.Data)
			{
				data.Add(record.Key, record.Value.Value);
			}
		}
		return data;
	}

	private void HandleFetchUserCustomReadOnlyDataError(PlayFabError error)
	{
		if (_customReadOnlyDataFetchFailed != null)
		{
			_customReadOnlyDataFetchFailed(error.ErrorMessage);
		}

		Utils.PlayFabLogger.LogPlayFabError(error);
	}
}
