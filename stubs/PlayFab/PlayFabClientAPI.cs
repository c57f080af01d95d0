// Stand-in for the PlayFab client SDK (PlayFabClientAPI, PlayFabSettings): each call is answered by the in-process title, and its callback comes on a later frame.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Headless;
using PlayFab.SharedModels;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        static string _titleId;

        /// <summary>The title's id; by default the one in title.json.</summary>
        public static string TitleId
        {
            get { return _titleId ?? PlayFabTitle.Content.TitleId; }
            set { _titleId = value; }
        }
    }

    /// <summary>
    /// The client calls. The title does the work at once; the result or error callback is queued and
    /// delivered from the engine's frame loop (Engine.FrameUpdate) on the next frame, as the SDK's are.
    /// </summary>
    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn() => PlayFabTitle.LoggedIn;

        #region Accounts and login
        /// <summary>
        /// Like every call in this class, the extraHeaders argument is never read here, whereas the
        /// SDK adds these headers to the HTTP request it sends.
        /// </summary>
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, false, () => PlayFabTitle.LoginWithAndroidDeviceID(request));

        public static void LoginWithSteam(LoginWithSteamRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, false, () => PlayFabTitle.LoginWithSteam(request));

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, false, () => PlayFabTitle.LoginWithPlayFab(request));

        public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, false, () => PlayFabTitle.LoginWithEmailAddress(request));

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, false, () => PlayFabTitle.LoginWithFacebook(request));

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, false, () => PlayFabTitle.RegisterPlayFabUser(request));

        public static void SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request, Action<SendAccountRecoveryEmailResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, false, () => PlayFabTitle.SendAccountRecoveryEmail(request));

        public static void AddUsernamePassword(AddUsernamePasswordRequest request, Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.AddUsernamePassword(request));

        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.LinkAndroidDeviceID(request));

        public static void UnlinkAndroidDeviceID(UnlinkAndroidDeviceIDRequest request, Action<UnlinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.UnlinkAndroidDeviceID(request));

        public static void AddOrUpdateContactEmail(AddOrUpdateContactEmailRequest request, Action<AddOrUpdateContactEmailResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.AddOrUpdateContactEmail(request));

        public static void GetPhotonAuthenticationToken(GetPhotonAuthenticationTokenRequest request, Action<GetPhotonAuthenticationTokenResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.GetPhotonAuthenticationToken(request));

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.GetAccountInfo(request));

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.UpdateUserTitleDisplayName(request));
        #endregion

        #region Player data, statistics and events
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.UpdateUserData(request));

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.GetUserData(request, readOnly: false));

        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.GetUserData(request, readOnly: true));

        public static void UpdateSharedGroupData(UpdateSharedGroupDataRequest request, Action<UpdateSharedGroupDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.UpdateSharedGroupData(request));

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.GetPlayerStatistics(request));

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.WritePlayerEvent(request));
        #endregion

        #region Title data, news and content
        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.GetTitleData(request));

        public static void GetTitleNews(GetTitleNewsRequest request, Action<GetTitleNewsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.GetTitleNews(request));

        public static void GetContentDownloadUrl(GetContentDownloadUrlRequest request, Action<GetContentDownloadUrlResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.GetContentDownloadUrl(request));
        #endregion

        #region Economy
        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.GetCatalogItems(request));

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.GetStoreItems(request));

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.GetUserInventory(request));

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.PurchaseItem(request));

        public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => PlayFabTitle.ConsumeItem(request));

        /// <summary>
        /// Always answers with an InvalidReceipt error, whatever the receipt holds, whereas the
        /// service checks the receipt with Google Play and grants the items on success.
        /// </summary>
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call<ValidateGooglePlayPurchaseResult>(request, resultCallback, errorCallback, customData, true, () => throw PlayFabTitle.UnpaidReceipt(request.ReceiptJson));

        /// <summary>
        /// Always answers with an InvalidReceipt error, whatever the receipt holds, whereas the
        /// service checks the receipt with Apple and grants the items on success.
        /// </summary>
        public static void ValidateIOSReceipt(ValidateIOSReceiptRequest request, Action<ValidateIOSReceiptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call<ValidateIOSReceiptResult>(request, resultCallback, errorCallback, customData, true, () => throw PlayFabTitle.UnpaidReceipt(request.ReceiptData));
        #endregion

        #region Cloud script
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call(request, resultCallback, errorCallback, customData, true, () => CloudScripts.Execute(request));
        #endregion

        /// <summary>Runs the request on the title now and queues the matching callback for the next frame.</summary>
        static void Call<TResult>(PlayFabRequestCommon request, Action<TResult> resultCallback, Action<PlayFabError> errorCallback, object customData, bool needsLogin, Func<TResult> work)
            where TResult : PlayFabResultCommon
        {
            TResult result = null;
            PlayFabError error = null;
            try
            {
                if (request == null)
                    throw new TitleError(PlayFabErrorCode.InvalidParams, "Invalid input parameters", ("Request", "The request is required."));
                if (needsLogin && !PlayFabTitle.LoggedIn)
                    throw new TitleError(PlayFabErrorCode.NotAuthenticated, "This API method does not allow anonymous callers.");
                result = work();
                result.Request = request;
                result.CustomData = customData;
            }
            catch (TitleError e)
            {
                error = e.ToError(customData);
            }
            PlayFabTitle.SaveIfChanged();
            PlayFabTitle.Deliver(() =>
            {
                if (error != null) { errorCallback?.Invoke(error); return; }
                if (result is LoginResult login) PlayFabTitle.SignIn(login.PlayFabId);
                if (result is RegisterPlayFabUserResult registered) PlayFabTitle.SignIn(registered.PlayFabId);
                resultCallback?.Invoke(result);
            });
        }
    }
}
