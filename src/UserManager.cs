using Chimera.Enums;
using ExitGames.Client.Photon;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// /// <c>UserManager</c> is a manager object that deals with fetching or changing user data entities.  The user's data is  
/// broken up into the player's display name (which can be pulled from a variety of 3rd party sources), a all public data that 
/// other players in the game can quyr, custom data for the user that only they and the server can view & update, and read only 
/// server data that only the server can modify.
/// 
/// The manager itself broadcasts events as data is updated, and every time <c>HandleUserLoginSucceeded(string userId)</c> fetches 
/// all user core data.  
/// 
/// Manager methods are prefixed with Raise which means they are only supposed to be executed internally. 
/// Proxy code is contained in a seperate class prefixed with NetworkUser.  A different proxy script is loaded depending on which 
/// network platform for the particular build.  
/// </summary>
public static class UserManager
{
    const string DEFAULT_CATALOG = "b741979050fb";
    /// <summary>
    /// Names must be 3 to 20 characters in total, start with a letter and contain only ASCII
    /// letters and digits. For example, "Ab1" passes, while "1Ab" (leading digit), "Ab" (too short)
    /// and "Ab 1" (space) fail.
    /// </summary>
    const string VALID_DISPLAY_NAME_REGEX = @"^(?=.{3,20}$)[a-zA-Z]+(?:[a-zA-Z0-9]+)?$";
    /// <summary>
    /// Matches each run of one or more characters that are not ASCII letters or digits, so a whole
    /// run such as "_-." is removed in one replacement.
    /// </summary>
    const string INVALID_CHARACTER_REGEX = @"[^a-zA-Z0-9]+";

    public static string AnonymousUserGamerTag = string.Empty;

    /// <summary>
    /// These caches only hold the local player's data. Data fetched for another player is passed to
    /// listeners but never stored here.
    /// </summary>
    static Dictionary<string, string> _customData = new Dictionary<string, string>();
    static Dictionary<string, string> _customReadOnlyData = new Dictionary<string, string>();

    public static bool CustomDataLoaded { get; private set; }
    public static bool CustomReadOnlyDataLoaded { get; private set; }
    public static bool UserInfoFetched { get; private set; }
    public static bool UserPropertiesAreFilled { get; private set; }

    static NetworkUserDataProxy _userDataProxy = new PlayFabUserDataProxy();
    static INetworkUserEventProxy _userEventProxy = new PlayFabUserEventProxy();

    // True only when both custom data, display name and login method have been determined
    public static bool IsFullyLoaded
    {
        get { return CustomDataLoaded && UserInfoFetched && UserPropertiesAreFilled; }
    }

    /// <summary>
    /// Each read builds a new entity with a fresh random 100-character id, so two reads never
    /// return the same instance.
    /// </summary>
    public static UserEntity AnonymousUser
    {
        get
        {
            return new UserEntity
            {
                GamerTag = string.Empty,
                UserId = SkyVu.Random.RandomString(100, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789"),
                Catalog = DEFAULT_CATALOG
            };
        }
    }

    public static UserEntity CurrentUser { get; private set; }
    public static Action<UserEntity> SuccessCallback { get; set; }
    public static Action<string> FailureCallback { get; set; }

    public static bool IsAdmin
    {
        get
        {
            bool parsedBool = false;
            // A missing key yields an empty string, which TryParse rejects, so IsAdmin is false.
            // "true" and "True" both parse, and any other text gives false.
            bool.TryParse(CustomReadOnlyDataValue(Enums.PlayerDataKeys.isAdmin), out parsedBool);
            return parsedBool;
        }
    }

    /// <summary>
    /// /// <c>UserPropertiesFilled</c> executes each time all the active manager's properties have been filled.  This is meant  
    /// to be consumed instead of listening to each of the individual data fetch events.  
    /// </summary>
    static event Action _userPropertiesFilled;
    public static event Action UserPropertiesFilled
    {
        add
        {
            _userPropertiesFilled += value;
        }
        remove
        {
            _userPropertiesFilled -= value;
        }
    }

    /// <summary>
    /// Each public event wraps a private backing event so that only this class can raise it. Every
    /// raise checks for null because an event with no subscribers is null.
    /// </summary>
    static event Action<string> _displayNameUpdateSucceeded;
    public static event Action<string> DisplayNameUpdateSucceeded
    {
        add
        {
            _displayNameUpdateSucceeded += value;
        }
        remove
        {
            _displayNameUpdateSucceeded -= value;
        }
    }

    static event Action<string> _displayNameUpdateFailed;
    public static event Action<string> DisplayNameUpdateFailed
    {
        add
        {
            _displayNameUpdateFailed += value;
        }
        remove
        {
            _displayNameUpdateFailed -= value;
        }
    }

    static event Action _displayNameUnavailable;
    public static event Action DisplayNameUnavailable
    {
        add
        {
            _displayNameUnavailable += value;
        }
        remove
        {
            _displayNameUnavailable -= value;
        }
    }

    static event Action<UserAccountInfo> _userInfoFetchSucceeded;
    public static event Action<UserAccountInfo> UserInfoFetchSucceeded
    {
        add
        {
            _userInfoFetchSucceeded += value;
        }
        remove
        {
            _userInfoFetchSucceeded -= value;
        }
    }

    static event Action<string> _displayNameFetchFailed;
    public static event Action<string> DisplayNameFetchFailed
    {
        add
        {
            _displayNameFetchFailed += value;
        }
        remove
        {
            _displayNameFetchFailed -= value;
        }
    }

    static event Action _customDataUpdateSucceeded;
    public static event Action CustomDataUpdateSucceeded
    {
        add
        {
            _customDataUpdateSucceeded += value;
        }
        remove
        {
            _customDataUpdateSucceeded -= value;
        }
    }

    static event Action<string> _customDataUpdateFailed;
    public static event Action<string> CustomDataUpdateFailed
    {
        add
        {
            _customDataUpdateFailed += value;
        }
        remove
        {
            _customDataUpdateFailed -= value;
        }
    }

    static event Action<Dictionary<string, string>> _customDataFetchSucceeded;
    /// <summary>
    /// Raised when the local player's custom data properties have been updated OR 
    /// an entirely different user's custom data has been fetched
    /// </summary>
    public static event Action<Dictionary<string, string>> CustomDataFetchSucceeded
    {
        add
        {
            _customDataFetchSucceeded += value;
        }
        remove
        {
            _customDataFetchSucceeded -= value;
        }
    }

    static event Action<string> _customDataFetchFailed;
    public static event Action<string> CustomDataFetchFailed
    {
        add
        {
            _customDataFetchFailed += value;
        }
        remove
        {
            _customDataFetchFailed -= value;
        }
    }

    static event Action<Dictionary<string, string>> _customReadOnlyDataFetchSucceeded;
    /// <summary>
    /// Raised when the local player's custom data properties have been updated OR 
    /// an entirely different user's custom data has been fetched
    /// </summary>
    public static event Action<Dictionary<string, string>> CustomReadOnlyDataFetchSucceeded
    {
        add
        {
            _customReadOnlyDataFetchSucceeded += value;
        }
        remove
        {
            _customReadOnlyDataFetchSucceeded -= value;
        }
    }

    static event Action<string> _customReadOnlyDataFetchFailed;
    public static event Action<string> CustomReadOnlyDataFetchFailed
    {
        add
        {
            _customReadOnlyDataFetchFailed += value;
        }
        remove
        {
            _customReadOnlyDataFetchFailed -= value;
        }
    }

    static event Action<UserAccountInfo> _remoteUserInfoFetchSucceeded;
    public static event Action<UserAccountInfo> RemoteUserInfoFetchSucceeded
    {
        add
        {
            _remoteUserInfoFetchSucceeded += value;
        }
        remove
        {
            _remoteUserInfoFetchSucceeded -= value;
        }
    }

    static UserManager()
    {
        // Gives CurrentUser a non-null placeholder before Init runs, so the fetch handlers can
        // read CurrentUser.UserId at any time.
        CurrentUser = AnonymousUser;
        SuccessCallback = null;
        FailureCallback = null;
    }

    public static void Init()
    {
        CurrentUser = AnonymousUser;
        SuccessCallback = null;
        FailureCallback = null;

        // Init resets only the custom data cache and its fetch mode. The read-only cache, the
        // loaded flags and the last requested ids keep their values.
        _customData = new Dictionary<string, string>();
        _isFetchingAllCustomData = false;

        // Handlers are removed before being added, so calling Init more than once still leaves
        // exactly one subscription per handler.
        LoginManager.UserLoginSucceeded -= HandleUserLoginSucceeded;
        _userDataProxy.CustomDataUpdateSucceeded -= HandleCustomDataUpdateSucceeded;
        _userDataProxy.CustomDataUpdateFailed -= RaiseCustomDataUpdateFailed;
        _userDataProxy.CustomDataFetchSucceeded -= HandleCustomDataFetchSucceeded;
        _userDataProxy.CustomDataFetchFailed -= RaiseCustomDataFetchFailed;
        _userDataProxy.UserInfoFetchSucceeded -= HandleFetchUserInfoSucceeded;
        _userDataProxy.UserInfoFetchFailed -= RaiseDisplayNameFetchFailed;
        _userDataProxy.DisplayNameUpdateSucceeded -= HandleDisplayNameUpdateSucceeded;
        _userDataProxy.DisplayNameUpdateFailed -= RaiseDisplayNameUpdateFailed;
        _userDataProxy.DisplayNameUnavailable -= RaiseDisplayNameUnavailable;
        _userDataProxy.CustomReadOnlyDataFetchSucceeded -= HandleCustomReadOnlyDataFetchSucceeded;
        _userDataProxy.CustomReadOnlyDataFetchFailed -= RaiseCustomReadOnlyDataFetchFailed;

        LoginManager.UserLoginSucceeded += HandleUserLoginSucceeded;
        _userDataProxy.CustomDataUpdateSucceeded += HandleCustomDataUpdateSucceeded;
        _userDataProxy.CustomDataUpdateFailed += RaiseCustomDataUpdateFailed;
        _userDataProxy.CustomDataFetchSucceeded += HandleCustomDataFetchSucceeded;
        _userDataProxy.CustomDataFetchFailed += RaiseCustomDataFetchFailed;
        _userDataProxy.UserInfoFetchSucceeded += HandleFetchUserInfoSucceeded;
        _userDataProxy.UserInfoFetchFailed += RaiseDisplayNameFetchFailed;
        _userDataProxy.DisplayNameUpdateSucceeded += HandleDisplayNameUpdateSucceeded;
        _userDataProxy.DisplayNameUpdateFailed += RaiseDisplayNameUpdateFailed;
        _userDataProxy.DisplayNameUnavailable += RaiseDisplayNameUnavailable;
        _userDataProxy.CustomReadOnlyDataFetchSucceeded += HandleCustomReadOnlyDataFetchSucceeded;
        _userDataProxy.CustomReadOnlyDataFetchFailed += RaiseCustomReadOnlyDataFetchFailed;
    }

    static void HandleDisplayNameUpdateSucceeded(string displayName)
    {
        // The gamer tag and the Photon nickname are set before any event fires, so listeners read
        // the new name.
        CurrentUser.GamerTag = displayName;
        PhotonNetwork.player.NickName = displayName;

        // This is the second place that fills the properties. When a fetched name is empty or
        // invalid, UserPropertiesFilled is raised here once the player has chosen a name.
        UserPropertiesAreFilled = true;

        if (_userPropertiesFilled != null)
            _userPropertiesFilled();

        //raise for other listeners
        if (_displayNameUpdateSucceeded != null)
            _displayNameUpdateSucceeded(displayName);
    }

    static void RaiseDisplayNameUpdateFailed(string error)
    {
        if (_displayNameUpdateFailed != null)
            _displayNameUpdateFailed(error);
    }

    static void RaiseDisplayNameUnavailable()
    {
        if (_displayNameUnavailable != null)
            _displayNameUnavailable();
    }

    static void HandleFetchUserInfoSucceeded(UserAccountInfo userInfo)
    {
        // The display name is read before the id check because both the local and the remote
        // branch may use it.
        var displayName = userInfo.TitleInfo.DisplayName;

        //if the user info returned is for the current player, this is their info
        if (userInfo.PlayFabId == CurrentUser.UserId)
        {
            // The info counts as fetched even when the name entry prompt is shown; the properties
            // count as filled only once a valid name is known (here or in HandleDisplayNameUpdateSucceeded).
            UserInfoFetched = true;

            // Determine what state the display name is in, if not, we'll prompt to set it
            if (string.IsNullOrEmpty(displayName))
            {
                if (LoginManager.LastLoginMethod == LoginMethod.Steam)
                {
                    // The Steam name is offered as the default even when it is invalid, so the
                    // player starts from it and can edit it.
                    var defaultName = SteamAbstractionLayer.GetDisplayName();
                    if (IsValidDisplayName(defaultName))
                    {
                        DisplayNameEntryController.Show("Would you like to use your Steam display name?", defaultName);
                    }
                    else
                    {
                        DisplayNameEntryController.Show("Your Steam display name contains invalid characters", defaultName);
                    }
                }
                else
                {
                    DisplayNameEntryController.Show("What display name would you like to use?", string.Empty);
                }
            }
            else
            {
                if (!IsValidDisplayName(displayName))
                {
                    DisplayNameEntryController.Show("Your display name contains invalid characters", displayName);
                }
                else
                {
                    // UserPropertiesFilled is raised here only for a stored name that passes
                    // validation. Otherwise it waits for HandleDisplayNameUpdateSucceeded.
                    CurrentUser.GamerTag = displayName;
                    UserPropertiesAreFilled = true;
                    //if no listener is subscribed there is no pending action at this time, proceed as normal
                    if (_userPropertiesFilled != null)
                    {
                        //invoke any saved setups
                        _userPropertiesFilled();
                    }
                }
            }

            //check if linked to facebook
            CurrentUser.IsLinkedToFacebook = userInfo.FacebookInfo != null && !string.IsNullOrEmpty(userInfo.FacebookInfo.FacebookId);

            //check if linked to email
            CurrentUser.IsLinkedToEmail = userInfo.PrivateInfo != null && !string.IsNullOrEmpty(userInfo.PrivateInfo.Email);

            //check if linked to game center
            CurrentUser.IsLinkedToGameCenter = userInfo.GameCenterInfo != null && !string.IsNullOrEmpty(userInfo.GameCenterInfo.GameCenterId);

            //raise our own event
            if (_userInfoFetchSucceeded != null)
            {
                _userInfoFetchSucceeded(userInfo);
            }
        }
        else //this case is an info request for a different user success
        {
            //raise our own event
            if (_remoteUserInfoFetchSucceeded != null)
            {
                // Any response whose id differs from CurrentUser.UserId counts as remote. This
                // includes lookups made by display name.
                _remoteUserInfoFetchSucceeded(userInfo);
            }
        }
    }

    static void RaiseDisplayNameFetchFailed(string error)
    {
        if (_displayNameFetchFailed != null)
            _displayNameFetchFailed(error);
    }

    static bool _isFetchingAllCustomData = false;
    static string _lastRequestedCustomDataPlayfabId = string.Empty;
    /// <summary>
    /// The response belongs to the id in its "PFID" entry, which the proxy takes from the response's
    /// own request; only when a proxy leaves it out is the id of the most recent FetchUserCustomData
    /// call added to the received dictionary itself. A value already sent under that key is kept.
    /// </summary>
    static void HandleCustomDataFetchSucceeded(Dictionary<string, string> serverCustomData)
    {
        //inject the playfab id into the dictionary as we may need to identify who the data belongs to
        if (!serverCustomData.ContainsKey("PFID"))
            serverCustomData.Add("PFID", _lastRequestedCustomDataPlayfabId);

        //we should only be overwriting values here if the id returned matches the current users id
        if (serverCustomData["PFID"] == CurrentUser.UserId)
        {
            CustomDataLoaded = true;
            // A full fetch (no keys) replaces the cache with the received dictionary instance,
            // including the "PFID" entry. A keyed fetch only merges, so keys left out of the
            // request keep their cached values.
            if (_isFetchingAllCustomData)
            {
                _customData.Clear();
                _customData = serverCustomData;
            }
            else
            {
                UpdateLocalCustomData(serverCustomData);
            }
        }

        if (_customDataFetchSucceeded != null)
            _customDataFetchSucceeded(serverCustomData);
    }

    // looks at the diff between the server fetched data and the local cache then updates accordingly
    static void UpdateLocalCustomData(Dictionary<string, string> serverCustomData)
    {
        // This is an insert-or-overwrite merge. Keys absent from the server data are never removed
        // from the cache.
        foreach (var pair in serverCustomData)
        {
            if (_customData.ContainsKey(pair.Key))
                _customData[pair.Key] = pair.Value;
            else
                _customData.Add(pair.Key, pair.Value);
        }
    }

    static void RaiseCustomDataFetchFailed(string error)
    {
        if (_customDataFetchFailed != null)
            _customDataFetchFailed(error);
    }

    static bool _isFetchingAllCustomReadOnlyData = false;
    static string _lastRequestedCustomReadOnlyDataPlayfabId = string.Empty;
    /// <summary>
    /// This follows the same ownership and "PFID" rules as HandleCustomDataFetchSucceeded, but it
    /// uses the read-only request id.
    /// </summary>
    static void HandleCustomReadOnlyDataFetchSucceeded(Dictionary<string, string> serverCustomReadOnlyData)
    {
        //inject the playfab id into the dictionary as we may need to identify who the data belongs to
        if (!serverCustomReadOnlyData.ContainsKey("PFID"))
            serverCustomReadOnlyData.Add("PFID", _lastRequestedCustomReadOnlyDataPlayfabId);

        //we should only be overwriting values here if the id returned matches the current users id
        if (serverCustomReadOnlyData["PFID"] == CurrentUser.UserId)
        {
            // Like CustomDataLoaded, this flag is set only when the response belongs to the
            // current user.
            CustomReadOnlyDataLoaded = true;
            if (_isFetchingAllCustomReadOnlyData)
            {
                _customReadOnlyData.Clear();
                _customReadOnlyData = serverCustomReadOnlyData;
            }
            else
            {
                UpdateLocalCustomReadOnlyData(serverCustomReadOnlyData);
            }
        }

        //raise for other listeners
        if (_customReadOnlyDataFetchSucceeded != null)
            _customReadOnlyDataFetchSucceeded(serverCustomReadOnlyData);
    }

    // looks at the diff between the server fetched data and the local cache then updates accordingly
    static void UpdateLocalCustomReadOnlyData(Dictionary<string, string> serverCustomReadOnlyData)
    {
        foreach (var pair in serverCustomReadOnlyData)
        {
            if (_customReadOnlyData.ContainsKey(pair.Key))
                _customReadOnlyData[pair.Key] = pair.Value;
            else
                _customReadOnlyData.Add(pair.Key, pair.Value);
        }
    }

    static void RaiseCustomReadOnlyDataFetchFailed(string error)
    {
        if (_customReadOnlyDataFetchFailed != null)
            _customReadOnlyDataFetchFailed(error);
    }

    /// <summary>
    /// When the custom data has successfully been updated, re fetch all the data so our in memory 
    /// list is in sync with the server
    /// </summary>
    static void HandleCustomDataUpdateSucceeded()
    {
        //pull down new custom data so the game doesn't have to request new data itself when updates are called
        FetchUserCustomData(CurrentUser.UserId);

        if (_customDataUpdateSucceeded != null)
            _customDataUpdateSucceeded();
    }

    static void RaiseCustomDataUpdateFailed(string error)
    {
        if (_customDataUpdateFailed != null)
            _customDataUpdateFailed(error);
    }

    /// <summary>
    /// This method is executed when the LoginSucceeded event is raised
    /// </summary>
    /// <param name="userId">User identifier.</param>
    static void HandleUserLoginSucceeded(string userId)
    {
        // The id must be assigned before the fetches, because each response handler compares
        // against CurrentUser.UserId to decide whether the data is local.
        CurrentUser.UserId = userId;

        // Go retrive all the User custom data as well as their info.
        FetchUserCustomData(CurrentUser.UserId);
        FetchUserCustomReadOnlyData(CurrentUser.UserId);
        FetchUserInfo(CurrentUser.UserId);
    }

    #region User Event Logging

    public static void LogBattleStarted()
    {
        _userEventProxy.LogBattleStarted();
    }

    public static void LogBattleEnded()
    {
        _userEventProxy.LogBattleEnded();
    }

    public static void LogLobbyJoined()
    {
        _userEventProxy.LogLobbyJoined();
    }

    public static void LogMatchmakingJoined()
    {
        _userEventProxy.LogMatchmakingJoined();
    }
    #endregion

    #region Custom User Data Interactions
    /// <summary>
    /// Sets the user custom data.
    /// </summary>
    /// <param name="customData">Custom data.</param>
    /// <param name="isPublic">If set to <c>true</c> is public.</param>
    /// <param name="isGameSpecific">If set to <c>true</c> is game specific.</param>
    public static void UpdateUserCustomData(Dictionary<string, string> customData, bool isPublic = false, bool isGameSpecific = true)
    {
        _userDataProxy.UpdateCustomData(customData, isPublic, isGameSpecific);
    }

    /// <summary>
    /// Fetch the user's custom user data.
    /// </summary>
    public static void FetchUserCustomData(string playfabId, List<string> keys = null)
    {
        // The id is recorded before the request because the success handler falls back on it when
        // a response carries no "PFID".
        _lastRequestedCustomDataPlayfabId = playfabId;
        // Passing null keys means a full refresh that replaces the cache. Passing a key list
        // merges only those keys.
        _isFetchingAllCustomData = keys == null;
        _userDataProxy.FetchCustomData(playfabId, keys);
    }

    /// <summary>
    /// Retrieves the custom user data for the specified key.
    /// </summary>
    /// <returns>The custom user data value.</returns>
    /// <param name="key">Key.</param>
    public static string CustomDataValue(string key)
    {
        // A missing key returns an empty string, never null, so callers cannot tell an absent key
        // from a stored empty value.
        if (_customData.ContainsKey(key))
        {
            return _customData[key];
        }
        else
        {
            return string.Empty;
        }
    }

    public static string CustomDataValue(Enums.PlayerDataKeys key, int index = -1)
    {
        // With an index of -1, the enum name alone is used. Any other index is appended, so a
        // member named Slot with index 2 reads "Slot2" and with index -2 reads "Slot-2".
        var targetKey = index == -1 ? key.ToString() : key + index.ToString();
        return CustomDataValue(targetKey);
    }

    #endregion

    #region Custom User Read Only Data Interactions
    /// <summary>
    /// Fetch the user's custom user data.
    /// </summary>
    public static void FetchUserCustomReadOnlyData(string playfabId, List<string> keys = null)
    {
        // The id is recorded before the request because HandleCustomReadOnlyDataFetchSucceeded
        // falls back on it when a response carries no "PFID".
        _lastRequestedCustomReadOnlyDataPlayfabId = playfabId;
        _isFetchingAllCustomReadOnlyData = keys == null;
        _userDataProxy.FecthCustomReadOnlyData(playfabId, keys);
    }

    /// <summary>
    /// Retrieves the custom user data for the specified key.
    /// </summary>
    /// <returns>The custom user data value.</returns>
    /// <param name="key">Key.</param>
    public static string CustomReadOnlyDataValue(string key)
    {
        if (_customReadOnlyData.ContainsKey(key))
        {
            return _customReadOnlyData[key];
        }
        else
        {
            return string.Empty;
        }
    }

    public static string CustomReadOnlyDataValue(Enums.PlayerDataKeys key, int index = -1)
    {
        // This uses the same key building as CustomDataValue: an index of -1 means the bare enum
        // name, and any other index is appended.
        var targetKey = index == -1 ? key.ToString() : key + index.ToString();
        return CustomReadOnlyDataValue(targetKey);
    }

    #endregion

    #region User Info Interactions
    /// <summary>
    /// Fetches the user info.
    /// </summary>
    public static void FetchUserInfo()
    {
        // Before login, this uses the random anonymous id.
        FetchUserInfo(CurrentUser.UserId);
    }

    /// <summary>
    /// Fetches the user info.
    /// </summary>
    /// <param name="playfabId">Playfab identifier.</param>
    public static void FetchUserInfo(string playfabId)
    {
        _userDataProxy.FetchUserInfo(playfabId);
    }

    /// <summary>
    /// Fetches the user info.
    /// </summary>
    /// <param name="displayName">Display name.</param>
    public static void FetchUserInfoFromDisplayName(string displayName)
    {
        _userDataProxy.FetchUserInfoFromDisplayName(displayName);
    }
    #endregion

    #region Display Name Interactions
    /// <summary>
    /// Strips out any illegal characters from the input string and returns a "clean" string
    /// </summary>
    /// <param name="displayname">Displayname.</param>
    public static string StripInvalidCharacters(string displayname)
    {
        // For example, "Mr. Bob_9" becomes "MrBob9". The result can still fail IsValidDisplayName,
        // for example "9Lives" or a name shorter than 3 characters.
        return Regex.Replace(displayname, INVALID_CHARACTER_REGEX, string.Empty);
    }

    /// <summary>
    /// Determines whether or not the input display name contains illegal characters
    /// </summary>
    /// <returns><c>true</c> if is valid display name the specified displayName; otherwise, <c>false</c>.</returns>
    /// <param name="displayName">Display name.</param>
    public static bool IsValidDisplayName(string displayName)
    {
        // Regex.IsMatch throws ArgumentNullException for null input.
        return Regex.IsMatch(displayName, VALID_DISPLAY_NAME_REGEX);
    }

    /// <summary>
    /// Updates the display name.
    /// </summary>
    /// <param name="desiredDisplayName">Desired display name.</param>
    public static void UpdateDisplayName(string desiredDisplayName)
    {
        // The name is passed on as given. The outcome arrives through DisplayNameUpdateSucceeded,
        // DisplayNameUpdateFailed or DisplayNameUnavailable, which are wired in Init.
        _userDataProxy.UpdateDisplayName(desiredDisplayName);
    }
    #endregion
}
