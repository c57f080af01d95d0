// Stand-in for the title's cloud scripts (the game's server-side functions), run by ExecuteCloudScript.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using static PlayFab.Headless.PlayFabTitle;

namespace PlayFab.Headless
{
    /// <summary>
    /// The server functions the game calls by name. Each takes the caller's account and the request's
    /// FunctionParameter as JSON and returns a JSON object (ExecuteCloudScriptResult.FunctionResult).
    /// </summary>
    internal static class CloudScripts
    {
        /// <summary>A failure inside a function: reported in ExecuteCloudScriptResult.Error, as a script exception is.</summary>
        sealed class ScriptException : Exception { public ScriptException(string message) : base(message) { } }

        static readonly Dictionary<string, Func<Account, JToken, JObject>> Functions = new Dictionary<string, Func<Account, JToken, JObject>>
        {
            ["GetServerTime"] = GetServerTime,
            ["MatchEndReport"] = MatchEndReport,
            ["SendEmptyLobbyNotification"] = SendEmptyLobbyNotification,
            ["PerformDLCValidation"] = PerformDLCValidation,
            ["ReportHacker"] = ReportHacker,
        };

        internal static ExecuteCloudScriptResult Execute(ExecuteCloudScriptRequest request)
        {
            var me = Me;
            if (string.IsNullOrEmpty(request.FunctionName))
                throw new TitleError(PlayFabErrorCode.InvalidParams, "Invalid input parameters", ("FunctionName", "The FunctionName field is required."));
            var result = new ExecuteCloudScriptResult { FunctionName = request.FunctionName, Revision = 1, Logs = new List<LogStatement>() };
            if (!Functions.TryGetValue(request.FunctionName, out var function))
            {
                result.Error = new ScriptExecutionError { Error = "CloudScriptNotFound", Message = "No function named " + request.FunctionName + " was found to execute" };
                return result;
            }
            JToken args;
            try { args = request.FunctionParameter == null ? JValue.CreateNull() : JToken.FromObject(request.FunctionParameter); }
            catch (JsonException e) { throw new TitleError(PlayFabErrorCode.InvalidParams, "FunctionParameter could not be serialized: " + e.Message); }
            try
            {
                result.FunctionResult = function(me, args);
            }
            catch (ScriptException e)
            {
                result.Error = new ScriptExecutionError { Error = "JavascriptException", Message = e.Message, StackTrace = "at " + request.FunctionName };
            }
            return result;
        }

        /// <summary>The server's clock: {"currentTime": Unix epoch milliseconds, UTC}.</summary>
        static JObject GetServerTime(Account me, JToken args) =>
            new JObject { ["currentTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };

        /// <summary>
        /// Stores one match's results for the caller: adds kills, deaths, a win or a loss (a draw is neither), minutes played and
        /// the best kill streak to the player's statistics and awards currency (MatchReward in title.json).
        /// A second report for the same match is discarded.
        /// </summary>
        static JObject MatchEndReport(Account me, JToken args)
        {
            var report = FindReport(args) ?? throw new ScriptException("MatchEndReport: no match report (kills, deaths) in the request");
            var matchId = (string)report["matchId"] ?? "";
            var key = matchId + "/" + ((string)report["playerName"] ?? "");
            if (me.ReportedMatches.Contains(key))
                return new JObject { ["accepted"] = false, ["reason"] = "duplicate", ["matchId"] = matchId };
            me.ReportedMatches.Add(key);

            int kills = Int(report, "kills"), deaths = Int(report, "deaths");
            bool won = report["winningTeam"] != null && Int(report, "winningTeam") == Int(report, "teamId");
            AddStatistic(me, "totalKills", kills);
            AddStatistic(me, "totalDeaths", deaths);
            if (won || Int(report, "winningTeam") != -1) AddStatistic(me, won ? "gamesWon" : "gamesLost", 1);
            AddStatistic(me, "highestKillStreak", Int(report, "highestKillStreak"), max: true);
            AddStatistic(me, "minutesPlayed", (int)Math.Round(((double?)report["timeInMatch"] ?? 0) / 60.0));

            var rule = Content.MatchReward;
            int award = Math.Max(0, kills * rule.PerKill + (won ? rule.Win : rule.Loss));
            AddCurrency(me, rule.Currency, award);
            Record("MatchEndReport", me, report.ToString(Formatting.None));
            return new JObject
            {
                ["accepted"] = true,
                ["matchId"] = matchId,
                ["won"] = won,
                ["currencyAwarded"] = new JObject { [rule.Currency] = award },
                ["statistics"] = JObject.FromObject(me.Statistics),
            };
        }

        /// <summary>Records that the caller waits alone in a lobby (a real title would notify other players).</summary>
        static JObject SendEmptyLobbyNotification(Account me, JToken args)
        {
            Record("EmptyLobbyNotification", me, args.ToString(Formatting.None));
            return new JObject { ["recorded"] = true };
        }

        /// <summary>
        /// Asks the store whether the caller owns the given DLC bundles. No purchase is ever made here,
        /// so nothing is owned and nothing is granted.
        /// </summary>
        static JObject PerformDLCValidation(Account me, JToken args)
        {
            var requested = args is JObject o && o["bundleGameItemIds"] is JArray ids ? ids.Select(t => (string)t).ToList() : new List<string>();
            var known = requested.Where(id => Content.DlcBundles.Any(b => b.ItemId == id)).ToList();
            return new JObject
            {
                ["success"] = true,
                ["checkedBundleIds"] = new JArray(known),
                ["grantedBundleIds"] = new JArray(),
            };
        }

        /// <summary>Records the caller's report of a cheating player, named by PlayFabId in the request.</summary>
        static JObject ReportHacker(Account me, JToken args)
        {
            var strings = Strings(args).ToList();
            var reported = strings.FirstOrDefault(s => State.Accounts.Any(a => a.PlayFabId == s)) ?? strings.FirstOrDefault()
                ?? throw new ScriptException("ReportHacker: no reported player id in the request");
            Record("HackerReport", me, new { ReportedPlayFabId = reported });
            return new JObject { ["recorded"] = true, ["reportedPlayFabId"] = reported };
        }

        #region Reading the request
        static int Int(JObject o, string name) => o[name] == null || o[name].Type == JTokenType.Null ? 0 : (int)Math.Round((double)o[name]);

        /// <summary>Finds the match report: an object with kills and deaths, either nested or sent as a JSON string.</summary>
        static JObject FindReport(JToken token)
        {
            switch (token)
            {
                case JObject o when o["kills"] != null && o["deaths"] != null:
                    return o;
                case JObject o:
                    return o.Properties().Select(p => FindReport(p.Value)).FirstOrDefault(r => r != null);
                case JArray a:
                    return a.Select(FindReport).FirstOrDefault(r => r != null);
                case JValue v when v.Type == JTokenType.String && ((string)v).TrimStart().StartsWith("{"):
                    try { return FindReport(JToken.Parse((string)v)); }
                    catch (JsonException) { return null; }
                default:
                    return null;
            }
        }

        static IEnumerable<string> Strings(JToken token) =>
            token.Type == JTokenType.String ? new[] { (string)token } : token.Children().SelectMany(Strings);
        #endregion
    }
}
