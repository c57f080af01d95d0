using PlayFab.ClientModels;
using System;
using System.Collections.Generic;

/// <summary>
/// This class is responsible for managing user data through the network 
/// </summary>
/// <remarks>
/// There a some important notes to mention in regards to user data. 
/// 1) We use the terms Display Name and Username interchangeably in our codebase. They 
/// both map to the value contained in the displayName field of Playfab API requests and 
/// responses. 
/// 
/// Fields to be aware of with respect to user data:
/// - Public or Read Only ~ Indicates whether user data will be included when the user's 
/// info is provided as a response for another player&#39;s request to retrieve that 
/// user data.
/// - Geme Specific ~ Indicates whether the user data is namespaced for that game. If the
/// data is namespaced to the game it will have the name of the game prepended to the key 
/// you have assigned for the data
/// </remarks>
public abstract class NetworkUserDataProxy
{
    #region Abstract Functions
    public abstract void UpdateDisplayName(string desiredDisplayName);
    /// <summary>
    /// Both user info fetches report through UserInfoFetchSucceeded and UserInfoFetchFailed.
    /// </summary>
    public abstract void FetchUserInfo(string playfabId);
    public abstract void FetchUserInfoFromDisplayName(string displayName);

    /// <summary>
    /// By default the data is private and namespaced to this game, as described in the remarks
    /// above.
    /// </summary>
    public abstract void UpdateCustomData(Dictionary<string, string> customData, bool isPublic = false, bool isGameSpecific = true);
    public abstract void FetchCustomData(string playfabId, List<string> keys = null);

    /// <summary>
    /// Read-only data reports through its own success and failure events, separate from the custom
    /// data ones.
    /// </summary>
    public abstract void FecthCustomReadOnlyData(string playfabId, List<string> keys = null);
    #endregion

    #region Callback Properties
    public abstract event Action<string> DisplayNameUpdateSucceeded;
    public abstract event Action<string> DisplayNameUpdateFailed;
    /// <summary>
    /// Raised apart from DisplayNameUpdateFailed, so callers can handle a taken name differently
    /// from other errors.
    /// </summary>
    public abstract event Action DisplayNameUnavailable;

    public abstract event Action<UserAccountInfo> UserInfoFetchSucceeded;
    public abstract event Action<string> UserInfoFetchFailed;

    public abstract event Action CustomDataUpdateSucceeded;
    public abstract event Action<string> CustomDataUpdateFailed;

    public abstract event Action<Dictionary<string, string>> CustomDataFetchSucceeded;
    public abstract event Action<string> CustomDataFetchFailed;

    public abstract event Action<Dictionary<string, string>> CustomReadOnlyDataFetchSucceeded;
    public abstract event Action<string> CustomReadOnlyDataFetchFailed;
    #endregion
}
