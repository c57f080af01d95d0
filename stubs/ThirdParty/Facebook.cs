// Stand-in for the Facebook SDK (Facebook.Unity): sign-in of one local user; answers on the next frame.
using System.Collections.Generic;
using ThirdParty.Headless;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        /// <summary>The signed-in user's token; null until a login succeeds.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; }
        public string UserId { get; }
    }

    internal class LoginResult : ILoginResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Initializes the SDK; onInitComplete runs on the next frame.</summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            NextFrame.Call(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        /// <summary>Signs the local user in (Headless.LocalUser); the result comes on the next frame.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            NextFrame.Call(() =>
            {
                var result = new LoginResult();
                if (!IsInitialized)
                {
                    result.Error = "The Facebook SDK is not initialized.";
                    result.RawResult = "{\"error\":\"" + result.Error + "\"}";
                }
                else
                {
                    var token = new AccessToken(Headless.LocalUser.TokenString, Headless.LocalUser.UserId);
                    AccessToken.CurrentAccessToken = token;
                    result.AccessToken = token;
                    result.RawResult = "{\"user_id\":\"" + token.UserId + "\",\"access_token\":\"" + token.TokenString + "\"}";
                }
                callback?.Invoke(result);
            });
        }
    }
}

namespace Facebook.Unity.Headless
{
    /// <summary>The one Facebook user of this machine (host and tests may set another before logging in).</summary>
    public static class LocalUser
    {
        public static string UserId = "100000000000001";

        /// <summary>The token that a login hands out: "local-fb-token:" followed by the user id.</summary>
        public static string TokenString => "local-fb-token:" + UserId;
    }
}
