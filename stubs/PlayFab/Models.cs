// Stand-in for the PlayFab client SDK (models): the request and result classes the game uses, with the members it reads and sets.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.SharedModels
{
    public class PlayFabRequestCommon { }

    /// <summary>Every result carries the request it answers and the caller's customData.</summary>
    public class PlayFabResultCommon
    {
        public PlayFabRequestCommon Request;
        public object CustomData;
    }
}

namespace PlayFab.ClientModels
{
    #region Accounts and login
    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
        public bool GetUserInventory;
        public bool GetUserVirtualCurrency;
        public bool GetUserData;
        public List<string> UserDataKeys;
        public bool GetUserReadOnlyData;
        public List<string> UserReadOnlyDataKeys;
        public bool GetTitleData;
        public List<string> TitleDataKeys;
        public bool GetPlayerStatistics;
        public List<string> PlayerStatisticNames;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, int> UserVirtualCurrency;
        public Dictionary<string, UserDataRecord> UserData;
        public Dictionary<string, UserDataRecord> UserReadOnlyData;
        public Dictionary<string, string> TitleData;
        public List<StatisticValue> PlayerStatistics;
    }

    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string AndroidDeviceId;
        public string AndroidDevice;
        public string OS;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithSteamRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string SteamTicket;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithPlayFabRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string Username;
        public string Password;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithEmailAddressRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string Email;
        public string Password;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithFacebookRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string AccessToken;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public string SessionTicket;
        public bool NewlyCreated;
        public DateTime? LastLoginTime;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class RegisterPlayFabUserRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string Username;
        public string Email;
        public string Password;
        public string DisplayName;
        public bool? RequireBothUsernameAndEmail;
    }

    public class RegisterPlayFabUserResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public string SessionTicket;
        public string Username;
    }

    public class AddUsernamePasswordRequest : PlayFabRequestCommon
    {
        public string Username;
        public string Email;
        public string Password;
    }

    public class AddUsernamePasswordResult : PlayFabResultCommon
    {
        public string Username;
    }

    public class LinkAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDeviceId;
        public bool? ForceLink;
    }

    public class LinkAndroidDeviceIDResult : PlayFabResultCommon { }

    public class UnlinkAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDeviceId;
    }

    public class UnlinkAndroidDeviceIDResult : PlayFabResultCommon { }

    public class SendAccountRecoveryEmailRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string Email;
    }

    public class SendAccountRecoveryEmailResult : PlayFabResultCommon { }

    public class AddOrUpdateContactEmailRequest : PlayFabRequestCommon
    {
        public string EmailAddress;
    }

    public class AddOrUpdateContactEmailResult : PlayFabResultCommon { }

    public class GetPhotonAuthenticationTokenRequest : PlayFabRequestCommon
    {
        public string PhotonApplicationId;
    }

    public class GetPhotonAuthenticationTokenResult : PlayFabResultCommon
    {
        public string PhotonCustomAuthenticationToken;
    }

    public class GetAccountInfoRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public string Username;
        public string Email;
        public string TitleDisplayName;
    }

    public class GetAccountInfoResult : PlayFabResultCommon
    {
        public UserAccountInfo AccountInfo;
    }

    /// <summary>
    /// This stub lacks many link infos that the SDK's UserAccountInfo has, such as CustomIdInfo,
    /// GoogleInfo and IosDeviceInfo. Only the account types named here can show up as linked.
    /// </summary>
    public class UserAccountInfo
    {
        public string PlayFabId;
        public DateTime Created;
        public string Username;
        public UserTitleInfo TitleInfo;
        public UserPrivateAccountInfo PrivateInfo;
        public UserFacebookInfo FacebookInfo;
        public UserSteamInfo SteamInfo;
        public UserGameCenterInfo GameCenterInfo;
        public UserAndroidDeviceInfo AndroidDeviceInfo;
    }

    public class UserTitleInfo
    {
        public string DisplayName;
        public DateTime Created;
        public DateTime? LastLogin;
        public bool? isBanned;
    }

    public class UserPrivateAccountInfo { public string Email; }
    public class UserFacebookInfo { public string FacebookId; public string FullName; }
    public class UserSteamInfo { public string SteamId; }
    public class UserGameCenterInfo { public string GameCenterId; }
    public class UserAndroidDeviceInfo { public string AndroidDeviceId; }

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon
    {
        public string DisplayName;
    }
    #endregion

    #region Player data and statistics
    public enum UserDataPermission { Private, Public }

    public class UserDataRecord
    {
        public string Value;
        public DateTime LastUpdated;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> Data;
        public List<string> KeysToRemove;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataResult : PlayFabResultCommon
    {
        public uint DataVersion;
    }

    public class GetUserDataRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public List<string> Keys;
        public uint? IfChangedFromDataVersion;
    }

    public class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data;
        public uint DataVersion;
    }

    public class UpdateSharedGroupDataRequest : PlayFabRequestCommon
    {
        public string SharedGroupId;
        public Dictionary<string, string> Data;
        public List<string> KeysToRemove;
        public UserDataPermission? Permission;
    }

    public class UpdateSharedGroupDataResult : PlayFabResultCommon { }

    public class GetPlayerStatisticsRequest : PlayFabRequestCommon
    {
        public List<string> StatisticNames;
    }

    public class GetPlayerStatisticsResult : PlayFabResultCommon
    {
        public List<StatisticValue> Statistics;
    }

    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
        public uint Version;
    }

    public class WriteClientPlayerEventRequest : PlayFabRequestCommon
    {
        public string EventName;
        public Dictionary<string, object> Body;
        public DateTime? Timestamp;
    }

    public class WriteEventResponse : PlayFabResultCommon
    {
        public string EventId;
    }
    #endregion

    #region Title data, news and content
    public class GetTitleDataRequest : PlayFabRequestCommon
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult : PlayFabResultCommon
    {
        public Dictionary<string, string> Data;
    }

    public class GetTitleNewsRequest : PlayFabRequestCommon
    {
        public int? Count;
    }

    public class GetTitleNewsResult : PlayFabResultCommon
    {
        public List<TitleNewsItem> News;
    }

    public class TitleNewsItem
    {
        public string NewsId;
        public string Title;
        public string Body;
        public DateTime Timestamp;
    }

    public class GetContentDownloadUrlRequest : PlayFabRequestCommon
    {
        public string Key;
        public string HttpMethod;
        public bool? ThruCDN;
    }

    public class GetContentDownloadUrlResult : PlayFabResultCommon
    {
        public string URL;
    }
    #endregion

    #region Economy
    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public string Description;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public string CustomData;
        public CatalogItemConsumableInfo Consumable;
        public CatalogItemBundleInfo Bundle;
    }

    public class CatalogItemConsumableInfo
    {
        public uint? UsageCount;
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    public class GetCatalogItemsRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult : PlayFabResultCommon
    {
        public List<CatalogItem> Catalog;
    }

    /// <summary>
    /// This stub has no RealCurrencyPrices or DisplayPosition, which the SDK's StoreItem has. Only
    /// virtual-currency prices are modelled.
    /// </summary>
    public class StoreItem
    {
        public string ItemId;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public object CustomData;
    }

    public class StoreMarketingModel
    {
        public string DisplayName;
        public string Description;
        public object Metadata;
    }

    public class GetStoreItemsRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
        public string StoreId;
    }

    public class GetStoreItemsResult : PlayFabResultCommon
    {
        public string StoreId;
        public string CatalogVersion;
        public List<StoreItem> Store;
        public StoreMarketingModel MarketingData;
    }

    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public DateTime? PurchaseDate;
        public int? RemainingUses;
        public int? UsesIncrementedBy;
        public string UnitCurrency;
        public uint UnitPrice;
        public string BundleParent;
        public Dictionary<string, string> CustomData;
    }

    public class GetUserInventoryRequest : PlayFabRequestCommon { }

    public class GetUserInventoryResult : PlayFabResultCommon
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
    }

    /// <summary>
    /// This stub has no CharacterId field. The SDK's PurchaseItemRequest has an optional
    /// CharacterId for buying into a character's inventory, so a purchase here can only go to the
    /// player.
    /// </summary>
    public class PurchaseItemRequest : PlayFabRequestCommon
    {
        public string ItemId;
        public string VirtualCurrency;
        public int Price;
        public string CatalogVersion;
        public string StoreId;
    }

    public class PurchaseItemResult : PlayFabResultCommon
    {
        public List<ItemInstance> Items;
    }

    /// <summary>
    /// This stub has no CharacterId field. The SDK's ConsumeItemRequest has an optional CharacterId
    /// for consuming from a character's inventory, so only the player's own inventory can be
    /// addressed here.
    /// </summary>
    public class ConsumeItemRequest : PlayFabRequestCommon
    {
        public string ItemInstanceId;
        public int ConsumeCount;
    }

    public class ConsumeItemResult : PlayFabResultCommon
    {
        public string ItemInstanceId;
        public int RemainingUses;
    }

    public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon
    {
        public string CurrencyCode;
        public uint? PurchasePrice;
        public string ReceiptJson;
        public string Signature;
    }

    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon { }

    public class ValidateIOSReceiptRequest : PlayFabRequestCommon
    {
        public string CurrencyCode;
        public int PurchasePrice;
        public string ReceiptData;
    }

    public class ValidateIOSReceiptResult : PlayFabResultCommon { }
    #endregion

    #region Cloud script
    public enum CloudScriptRevisionOption { Live, Latest, Specific }

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
        public CloudScriptRevisionOption? RevisionSelection;
        public int? SpecificRevision;
        public bool? GeneratePlayStreamEvent;
    }

    /// <summary>
    /// This stub's result carries only the name, revision, return value, logs and error. The SDK's
    /// ExecuteCloudScriptResult also reports execution figures such as ExecutionTimeSeconds and
    /// APIRequestsIssued, and code that reads those will not compile against this stub.
    /// </summary>
    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public string FunctionName;
        public int Revision;
        /// <summary>The function's return value as JSON (a Newtonsoft JToken); ToString() gives its JSON text.</summary>
        public object FunctionResult;
        public List<LogStatement> Logs;
        public ScriptExecutionError Error;
    }

    public class LogStatement
    {
        public string Level;
        public string Message;
    }

    public class ScriptExecutionError
    {
        public string Error;
        public string Message;
        public string StackTrace;
    }
    #endregion
}
