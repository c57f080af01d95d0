// Stand-in for the PlayFab client SDK (errors): the error codes the game and this title use, and PlayFabError.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlayFab
{
    /// <summary>The error codes that the game reads and that the in-process title answers with.</summary>
    public enum PlayFabErrorCode
    {
        Unknown = 1,
        Success = 0,
        InvalidParams = 1000,
        AccountNotFound = 1001,
        AccountBanned = 1002,
        InvalidUsernameOrPassword = 1003,
        InvalidTitleId = 1004,
        EmailAddressNotAvailable = 1006,
        UsernameNotAvailable = 1009,
        InvalidSteamTicket = 1010,
        AccountAlreadyLinked = 1011,
        LinkedIdAlreadyClaimed = 1012,
        InvalidFacebookToken = 1013,
        AccountNotLinked = 1014,
        ItemNotFound = 1047,
        NameNotAvailable = 1058,
        InsufficientFunds = 1059,
        InvalidVirtualCurrency = 1060,
        WrongVirtualCurrency = 1061,
        WrongPrice = 1062,
        NoRemainingUses = 1063,
        NotAuthenticated = 1074,
        InvalidReceipt = 1080,
        StoreNotFound = 1096,
        InvalidEmailOrPassword = 1142,
        CloudScriptNotFound = 1282,
        JavascriptException = 1283,
    }

    /// <summary>A failed call, as handed to the error callback.</summary>
    public class PlayFabError
    {
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
        public object CustomData;

        public override string ToString() => GenerateErrorReport();

        public string GenerateErrorReport()
        {
            var report = ErrorMessage ?? Error.ToString();
            if (ErrorDetails != null)
                foreach (var detail in ErrorDetails)
                    report += "\n" + detail.Key + ": " + string.Join(", ", detail.Value);
            return report;
        }
    }
}

namespace PlayFab.Headless
{
    /// <summary>Thrown inside the title when a request fails; the client API turns it into a PlayFabError.</summary>
    internal class TitleError : Exception
    {
        public readonly PlayFabErrorCode Code;
        public readonly Dictionary<string, List<string>> Details;

        public TitleError(PlayFabErrorCode code, string message, params (string field, string problem)[] details) : base(message)
        {
            Code = code;
            if (details.Length > 0)
                Details = details.GroupBy(d => d.field).ToDictionary(g => g.Key, g => g.Select(d => d.problem).ToList());
        }

        public PlayFabError ToError(object customData) => new PlayFabError
        {
            HttpCode = Code == PlayFabErrorCode.NotAuthenticated ? 401 : 400,
            HttpStatus = Code == PlayFabErrorCode.NotAuthenticated ? "Unauthorized" : "BadRequest",
            Error = Code,
            ErrorMessage = Message,
            ErrorDetails = Details,
            CustomData = customData,
        };
    }
}
