// Stand-in for the PlayFab backend: the in-process title (accounts, player data, statistics, economy, content) behind PlayFabClientAPI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab.Headless
{
    /// <summary>Something the title was told or did that a real backend would keep (an event, a report, a recovery email...).</summary>
    public sealed class TitleRecord
    {
        public string Kind;
        public string PlayFabId;
        public DateTime Time;
        public string Detail;
    }

    /// <summary>
    /// The in-process PlayFab title. Its content (title data, news, currencies, catalogs, stores) comes
    /// from title.json beside the assemblies; accounts and player data live in memory and, when
    /// StatePath is set, in that JSON file too.
    /// </summary>
    public static class PlayFabTitle
    {
        #region Host and test API
        static string _statePath;

        /// <summary>JSON file that keeps accounts and player data across runs (null: memory only). Setting it restarts the title on that file.</summary>
        public static string StatePath
        {
            get { return _statePath; }
            set { _statePath = value; Reset(); }
        }

        /// <summary>The title's content file.</summary>
        public static string DataPath = Path.Combine(AppContext.BaseDirectory, "title.json");

        /// <summary>Maps a Steam session ticket to the Steam id it was issued for (null: invalid ticket). By default the ticket is the id.</summary>
        public static Func<string, string> SteamIdFromTicket = ticket => ticket;

        /// <summary>Maps a Facebook access token to its Facebook user id (null: invalid token). By default the token is the id.</summary>
        public static Func<string, string> FacebookIdFromToken = token => token;

        /// <summary>Forgets the session, the pending callbacks and the in-memory state; the state is read again from StatePath, if set.</summary>
        public static void Reset()
        {
            lock (_pending) _pending.Clear();
            _content = null;
            _state = null;
            _session = null;
            _dirty = false;
        }

        public static bool LoggedIn => _session != null;
        public static string CurrentPlayFabId => _session?.PlayFabId;
        public static IReadOnlyList<TitleRecord> Records => State.Records;

        /// <summary>Adds another player (with a display name) to the title, as if someone else had signed up. Returns the PlayFabId.</summary>
        public static string CreatePlayer(string displayName)
        {
            if (FindByDisplayName(displayName) != null) throw new InvalidOperationException("Display name taken: " + displayName);
            var account = NewAccount();
            account.DisplayName = displayName;
            Changed();
            SaveIfChanged();
            return account.PlayFabId;
        }

        public static void BanPlayer(string playFabId)
        {
            ById(playFabId).Banned = true;
            Changed();
            SaveIfChanged();
        }

        /// <summary>Sets read-only player data, which only the server may write.</summary>
        public static void SetReadOnlyData(string playFabId, string key, string value, bool isPublic = true)
        {
            ById(playFabId).ReadOnlyData[key] = new DataEntry { Value = value, LastUpdated = DateTime.UtcNow, Permission = isPublic ? UserDataPermission.Public : UserDataPermission.Private };
            Changed();
            SaveIfChanged();
        }
        #endregion

        #region Content and state
        internal sealed class TitleContent
        {
            public string TitleId;
            public Dictionary<string, string> TitleData = new Dictionary<string, string>();
            public List<NewsEntry> News = new List<NewsEntry>();
            public Dictionary<string, int> VirtualCurrencies = new Dictionary<string, int>();
            public string PrimaryCatalog;
            public Dictionary<string, List<CatalogEntry>> Catalogs = new Dictionary<string, List<CatalogEntry>>();
            public List<StoreEntry> Stores = new List<StoreEntry>();
            public List<DlcBundle> DlcBundles = new List<DlcBundle>();
            public Dictionary<string, string> Content = new Dictionary<string, string>();
            public MatchRewardRule MatchReward = new MatchRewardRule();
        }

        internal sealed class NewsEntry { public string NewsId; public string Title; public JToken Body; public DateTime Timestamp; }

        internal sealed class CatalogEntry
        {
            public string ItemId;
            public string ItemClass;
            public string DisplayName;
            public string Description;
            public Dictionary<string, uint> VirtualCurrencyPrices;
            public JToken CustomData;
            public uint? UsageCount;
            public CatalogItemBundleInfo Bundle;
        }

        internal sealed class StoreEntry
        {
            public string StoreId;
            public string CatalogVersion;
            public StoreMarketingModel MarketingData;
            public List<StoreItem> Items = new List<StoreItem>();
        }

        internal sealed class DlcBundle { public string ItemId; public uint SteamAppId; public List<string> BundledItems; }

        internal sealed class MatchRewardRule { public string Currency = "GP"; public int PerKill; public int Win; public int Loss; }

        internal sealed class DataEntry { public string Value; public DateTime LastUpdated; public UserDataPermission Permission; }

        internal sealed class Account
        {
            public string PlayFabId;
            public DateTime Created;
            public DateTime? LastLogin;
            public bool Banned;
            public string Username;
            public string Email;
            public string PasswordHash;
            public string ContactEmail;
            public string DisplayName;
            public string AndroidDeviceId;
            public string SteamId;
            public string FacebookId;
            public uint DataVersion;
            public Dictionary<string, DataEntry> Data = new Dictionary<string, DataEntry>();
            public Dictionary<string, DataEntry> ReadOnlyData = new Dictionary<string, DataEntry>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
            public List<ItemInstance> Inventory = new List<ItemInstance>();
            public List<string> ReportedMatches = new List<string>();
        }

        internal sealed class TitleState
        {
            public List<Account> Accounts = new List<Account>();
            public Dictionary<string, Dictionary<string, DataEntry>> SharedGroups = new Dictionary<string, Dictionary<string, DataEntry>>();
            public List<TitleRecord> Records = new List<TitleRecord>();
        }

        static TitleContent _content;
        static TitleState _state;
        static Account _session;
        static bool _dirty;

        internal static TitleContent Content => _content ?? (_content = JsonConvert.DeserializeObject<TitleContent>(File.ReadAllText(DataPath)));

        internal static TitleState State
        {
            get
            {
                if (_state == null)
                    _state = _statePath != null && File.Exists(_statePath)
                        ? JsonConvert.DeserializeObject<TitleState>(File.ReadAllText(_statePath))
                        : new TitleState();
                return _state;
            }
        }

        internal static void Changed() => _dirty = true;

        internal static void SaveIfChanged()
        {
            if (!_dirty || _statePath == null || _state == null) return;
            _dirty = false;
            var dir = Path.GetDirectoryName(Path.GetFullPath(_statePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(_statePath, JsonConvert.SerializeObject(_state, Formatting.Indented));
        }

        internal static void Record(string kind, Account account, object detail)
        {
            State.Records.Add(new TitleRecord
            {
                Kind = kind,
                PlayFabId = account?.PlayFabId,
                Time = DateTime.UtcNow,
                Detail = detail is string s ? s : JsonConvert.SerializeObject(detail),
            });
            Changed();
        }
        #endregion

        #region Callback delivery
        static readonly List<(int frame, Action callback)> _pending = new List<(int, Action)>();

        /// <summary>Queues a callback; it runs in the FrameUpdate of a later frame than the one that queued it.</summary>
        internal static void Deliver(Action callback)
        {
            lock (_pending) _pending.Add((UnityEngine.Time.frameCount, callback));
            UnityEngine.Headless.Engine.FrameUpdate -= Pump;
            UnityEngine.Headless.Engine.FrameUpdate += Pump;
        }

        static void Pump()
        {
            List<(int frame, Action callback)> due;
            lock (_pending)
            {
                due = _pending.Where(p => p.frame < UnityEngine.Time.frameCount).ToList();
                _pending.RemoveAll(p => p.frame < UnityEngine.Time.frameCount);
            }
            foreach (var item in due)
            {
                try { item.callback(); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
        }
        #endregion

        #region Helpers
        internal static Account Me => _session ?? throw new TitleError(PlayFabErrorCode.NotAuthenticated, "This API method does not allow anonymous callers.");

        static string NewId() => Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();

        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        static Account NewAccount()
        {
            string id;
            do id = NewId(); while (State.Accounts.Any(a => a.PlayFabId == id));
            var account = new Account { PlayFabId = id, Created = DateTime.UtcNow, VirtualCurrency = new Dictionary<string, int>(Content.VirtualCurrencies) };
            State.Accounts.Add(account);
            Changed();
            return account;
        }

        static Account ById(string playFabId) => State.Accounts.FirstOrDefault(a => a.PlayFabId == playFabId) ?? throw NotFound();
        static Account FindByDisplayName(string name) => State.Accounts.FirstOrDefault(a => a.DisplayName != null && Same(a.DisplayName, name));
        static TitleError NotFound() => new TitleError(PlayFabErrorCode.AccountNotFound, "User not found");
        static TitleError Invalid(string field, string problem) => new TitleError(PlayFabErrorCode.InvalidParams, "Invalid input parameters", (field, problem));

        static string Hash(Account account, string password)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(account.PlayFabId + ":" + password)));
        }

        static bool ValidEmail(string email) => email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        static string CheckUsername(string name) => string.IsNullOrEmpty(name) ? "The Username field is required." : name.Length < 3 || name.Length > 20 ? "Username must be between 3 and 20 characters." : null;
        static string CheckEmail(string email) => string.IsNullOrEmpty(email) ? "The Email field is required." : !ValidEmail(email) ? "Email address is not valid." : null;
        static string CheckPassword(string password) => string.IsNullOrEmpty(password) ? "The Password field is required." : password.Length < 6 || password.Length > 100 ? "Password must be between 6 and 100 characters." : null;

        static void CheckTitleId(string titleId)
        {
            if (!string.IsNullOrEmpty(titleId) && titleId != Content.TitleId)
                throw new TitleError(PlayFabErrorCode.InvalidTitleId, "Invalid title id");
        }

        static T Copy<T>(T value) => value == null ? default(T) : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));

        static UserDataRecord ToRecord(DataEntry e) => new UserDataRecord { Value = e.Value, LastUpdated = e.LastUpdated, Permission = e.Permission };

        static Dictionary<string, UserDataRecord> DataRecords(Dictionary<string, DataEntry> data, IList<string> keys, bool publicOnly) =>
            data.Where(p => (keys == null || keys.Contains(p.Key)) && (!publicOnly || p.Value.Permission == UserDataPermission.Public))
                .ToDictionary(p => p.Key, p => ToRecord(p.Value));

        static List<StatisticValue> Statistics(Account account, IList<string> names) =>
            account.Statistics.Where(p => names == null || names.Contains(p.Key))
                .Select(p => new StatisticValue { StatisticName = p.Key, Value = p.Value }).ToList();

        static Dictionary<string, int> Balances(Account account) =>
            Content.VirtualCurrencies.Keys.ToDictionary(code => code, code => account.VirtualCurrency.TryGetValue(code, out var v) ? v : 0);

        internal static void AddCurrency(Account account, string code, int amount)
        {
            account.VirtualCurrency.TryGetValue(code, out var balance);
            account.VirtualCurrency[code] = balance + amount;
            Changed();
        }

        internal static void AddStatistic(Account account, string name, int amount, bool max = false)
        {
            account.Statistics.TryGetValue(name, out var value);
            account.Statistics[name] = max ? Math.Max(value, amount) : value + amount;
            Changed();
        }

        internal static UserAccountInfo AccountInfo(Account a, bool own) => new UserAccountInfo
        {
            PlayFabId = a.PlayFabId,
            Created = a.Created,
            Username = a.Username,
            TitleInfo = new UserTitleInfo { DisplayName = a.DisplayName, Created = a.Created, LastLogin = a.LastLogin, isBanned = a.Banned },
            PrivateInfo = own ? new UserPrivateAccountInfo { Email = a.Email } : null,
            FacebookInfo = a.FacebookId == null ? null : new UserFacebookInfo { FacebookId = a.FacebookId },
            SteamInfo = a.SteamId == null ? null : new UserSteamInfo { SteamId = a.SteamId },
            AndroidDeviceInfo = own && a.AndroidDeviceId != null ? new UserAndroidDeviceInfo { AndroidDeviceId = a.AndroidDeviceId } : null,
        };
        #endregion

        #region Login and accounts
        /// <summary>The client holds the new session ticket once the login answer arrives (called on delivery).</summary>
        internal static void SignIn(string playFabId) => _session = State.Accounts.FirstOrDefault(a => a.PlayFabId == playFabId);

        static LoginResult LogIn(Account account, bool created, GetPlayerCombinedInfoRequestParams info)
        {
            if (account.Banned) throw new TitleError(PlayFabErrorCode.AccountBanned, "The account making this request is currently banned");
            var last = account.LastLogin;
            account.LastLogin = DateTime.UtcNow;
            Changed();
            var result = new LoginResult
            {
                PlayFabId = account.PlayFabId,
                SessionTicket = account.PlayFabId + "-" + Guid.NewGuid().ToString("N").ToUpperInvariant(),
                NewlyCreated = created,
                LastLoginTime = last,
            };
            if (info != null)
            {
                result.InfoResultPayload = new GetPlayerCombinedInfoResultPayload
                {
                    AccountInfo = info.GetUserAccountInfo ? AccountInfo(account, true) : null,
                    UserInventory = info.GetUserInventory ? Copy(account.Inventory) : null,
                    UserVirtualCurrency = info.GetUserVirtualCurrency ? Balances(account) : null,
                    UserData = info.GetUserData ? DataRecords(account.Data, info.UserDataKeys, false) : null,
                    UserReadOnlyData = info.GetUserReadOnlyData ? DataRecords(account.ReadOnlyData, info.UserReadOnlyDataKeys, false) : null,
                    TitleData = info.GetTitleData ? Content.TitleData.Where(p => info.TitleDataKeys == null || info.TitleDataKeys.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value) : null,
                    PlayerStatistics = info.GetPlayerStatistics ? Statistics(account, info.PlayerStatisticNames) : null,
                };
            }
            return result;
        }

        /// <summary>Logs in to the account found by <paramref name="find"/>, or creates one when asked to.</summary>
        static LoginResult LogInOrCreate(Func<Account, bool> find, bool create, Action<Account> link, GetPlayerCombinedInfoRequestParams info)
        {
            var account = State.Accounts.FirstOrDefault(find);
            if (account != null) return LogIn(account, false, info);
            if (!create) throw NotFound();
            account = NewAccount();
            link(account);
            return LogIn(account, true, info);
        }

        internal static LoginResult LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest r)
        {
            CheckTitleId(r.TitleId);
            if (string.IsNullOrEmpty(r.AndroidDeviceId)) throw Invalid("AndroidDeviceId", "The AndroidDeviceId field is required.");
            return LogInOrCreate(a => a.AndroidDeviceId == r.AndroidDeviceId, r.CreateAccount == true, a => a.AndroidDeviceId = r.AndroidDeviceId, r.InfoRequestParameters);
        }

        internal static LoginResult LoginWithSteam(LoginWithSteamRequest r)
        {
            CheckTitleId(r.TitleId);
            var steamId = string.IsNullOrEmpty(r.SteamTicket) ? null : SteamIdFromTicket(r.SteamTicket);
            if (string.IsNullOrEmpty(steamId)) throw new TitleError(PlayFabErrorCode.InvalidSteamTicket, "Steam API AuthenticateUserTicket error: invalid ticket");
            return LogInOrCreate(a => a.SteamId == steamId, r.CreateAccount == true, a => a.SteamId = steamId, r.InfoRequestParameters);
        }

        internal static LoginResult LoginWithFacebook(LoginWithFacebookRequest r)
        {
            CheckTitleId(r.TitleId);
            var facebookId = string.IsNullOrEmpty(r.AccessToken) ? null : FacebookIdFromToken(r.AccessToken);
            if (string.IsNullOrEmpty(facebookId)) throw new TitleError(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook access token");
            return LogInOrCreate(a => a.FacebookId == facebookId, r.CreateAccount == true, a => a.FacebookId = facebookId, r.InfoRequestParameters);
        }

        internal static LoginResult LoginWithPlayFab(LoginWithPlayFabRequest r)
        {
            CheckTitleId(r.TitleId);
            if (string.IsNullOrEmpty(r.Username)) throw Invalid("Username", "The Username field is required.");
            if (string.IsNullOrEmpty(r.Password)) throw Invalid("Password", "The Password field is required.");
            var account = State.Accounts.FirstOrDefault(a => a.Username != null && Same(a.Username, r.Username)) ?? throw NotFound();
            if (account.PasswordHash != Hash(account, r.Password)) throw new TitleError(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password");
            return LogIn(account, false, r.InfoRequestParameters);
        }

        internal static LoginResult LoginWithEmailAddress(LoginWithEmailAddressRequest r)
        {
            CheckTitleId(r.TitleId);
            if (string.IsNullOrEmpty(r.Email)) throw Invalid("Email", "The Email field is required.");
            if (string.IsNullOrEmpty(r.Password)) throw Invalid("Password", "The Password field is required.");
            var account = State.Accounts.FirstOrDefault(a => a.Email != null && Same(a.Email, r.Email)) ?? throw NotFound();
            if (account.PasswordHash != Hash(account, r.Password)) throw new TitleError(PlayFabErrorCode.InvalidEmailOrPassword, "Invalid email address or password");
            return LogIn(account, false, r.InfoRequestParameters);
        }

        internal static RegisterPlayFabUserResult RegisterPlayFabUser(RegisterPlayFabUserRequest r)
        {
            CheckTitleId(r.TitleId);
            bool both = r.RequireBothUsernameAndEmail ?? true;
            var problems = new List<(string, string)>();
            if (both || !string.IsNullOrEmpty(r.Username)) { var p = CheckUsername(r.Username); if (p != null) problems.Add(("Username", p)); }
            if (both || !string.IsNullOrEmpty(r.Email)) { var p = CheckEmail(r.Email); if (p != null) problems.Add(("Email", p)); }
            if (string.IsNullOrEmpty(r.Username) && string.IsNullOrEmpty(r.Email)) problems.Add(("Email", "A username or an email address is required."));
            { var p = CheckPassword(r.Password); if (p != null) problems.Add(("Password", p)); }
            if (problems.Count > 0) throw new TitleError(PlayFabErrorCode.InvalidParams, "Invalid input parameters", problems.ToArray());

            if (!string.IsNullOrEmpty(r.Username) && State.Accounts.Any(a => a.Username != null && Same(a.Username, r.Username)))
                throw new TitleError(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
            if (!string.IsNullOrEmpty(r.Email) && State.Accounts.Any(a => a.Email != null && Same(a.Email, r.Email)))
                throw new TitleError(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
            if (!string.IsNullOrEmpty(r.DisplayName) && FindByDisplayName(r.DisplayName) != null)
                throw new TitleError(PlayFabErrorCode.NameNotAvailable, "Name not available");

            var account = NewAccount();
            account.Username = string.IsNullOrEmpty(r.Username) ? null : r.Username;
            account.Email = string.IsNullOrEmpty(r.Email) ? null : r.Email;
            account.PasswordHash = Hash(account, r.Password);
            account.DisplayName = string.IsNullOrEmpty(r.DisplayName) ? null : r.DisplayName;
            var login = LogIn(account, true, null);
            return new RegisterPlayFabUserResult { PlayFabId = account.PlayFabId, SessionTicket = login.SessionTicket, Username = account.Username };
        }

        internal static AddUsernamePasswordResult AddUsernamePassword(AddUsernamePasswordRequest r)
        {
            var me = Me;
            var problems = new[] { ("Username", CheckUsername(r.Username)), ("Email", CheckEmail(r.Email)), ("Password", CheckPassword(r.Password)) }.Where(p => p.Item2 != null).ToArray();
            if (problems.Length > 0) throw new TitleError(PlayFabErrorCode.InvalidParams, "Invalid input parameters", problems);
            if (me.Username != null) throw new TitleError(PlayFabErrorCode.AccountAlreadyLinked, "The account already has a username and password");
            if (State.Accounts.Any(a => a != me && a.Username != null && Same(a.Username, r.Username)))
                throw new TitleError(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
            if (State.Accounts.Any(a => a != me && a.Email != null && Same(a.Email, r.Email)))
                throw new TitleError(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
            me.Username = r.Username;
            me.Email = r.Email;
            me.PasswordHash = Hash(me, r.Password);
            Changed();
            return new AddUsernamePasswordResult { Username = me.Username };
        }

        internal static LinkAndroidDeviceIDResult LinkAndroidDeviceID(LinkAndroidDeviceIDRequest r)
        {
            var me = Me;
            if (string.IsNullOrEmpty(r.AndroidDeviceId)) throw Invalid("AndroidDeviceId", "The AndroidDeviceId field is required.");
            var other = State.Accounts.FirstOrDefault(a => a != me && a.AndroidDeviceId == r.AndroidDeviceId);
            if (other != null)
            {
                if (r.ForceLink != true) throw new TitleError(PlayFabErrorCode.LinkedIdAlreadyClaimed, "This device is already linked to another account");
                other.AndroidDeviceId = null;
            }
            if (me.AndroidDeviceId != null && me.AndroidDeviceId != r.AndroidDeviceId)
                throw new TitleError(PlayFabErrorCode.AccountAlreadyLinked, "The account is already linked to another Android device");
            me.AndroidDeviceId = r.AndroidDeviceId;
            Changed();
            return new LinkAndroidDeviceIDResult();
        }

        internal static UnlinkAndroidDeviceIDResult UnlinkAndroidDeviceID(UnlinkAndroidDeviceIDRequest r)
        {
            var me = Me;
            if (me.AndroidDeviceId == null || (!string.IsNullOrEmpty(r.AndroidDeviceId) && r.AndroidDeviceId != me.AndroidDeviceId))
                throw new TitleError(PlayFabErrorCode.AccountNotLinked, "The account is not linked to this Android device");
            me.AndroidDeviceId = null;
            Changed();
            return new UnlinkAndroidDeviceIDResult();
        }

        internal static SendAccountRecoveryEmailResult SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest r)
        {
            CheckTitleId(r.TitleId);
            var problem = CheckEmail(r.Email);
            if (problem != null) throw Invalid("Email", problem);
            var account = State.Accounts.FirstOrDefault(a => a.Email != null && Same(a.Email, r.Email))
                ?? throw new TitleError(PlayFabErrorCode.AccountNotFound, "No account is registered with this email address");
            Record("AccountRecoveryEmail", account, new { Email = account.Email });
            return new SendAccountRecoveryEmailResult();
        }

        internal static AddOrUpdateContactEmailResult AddOrUpdateContactEmail(AddOrUpdateContactEmailRequest r)
        {
            var me = Me;
            var problem = CheckEmail(r.EmailAddress);
            if (problem != null) throw Invalid("EmailAddress", problem);
            me.ContactEmail = r.EmailAddress;
            Changed();
            return new AddOrUpdateContactEmailResult();
        }

        internal static GetPhotonAuthenticationTokenResult GetPhotonAuthenticationToken(GetPhotonAuthenticationTokenRequest r)
        {
            if (string.IsNullOrEmpty(r.PhotonApplicationId)) throw Invalid("PhotonApplicationId", "The PhotonApplicationId field is required.");
            return new GetPhotonAuthenticationTokenResult { PhotonCustomAuthenticationToken = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N") };
        }

        internal static GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest r)
        {
            var me = Me;
            Account target;
            if (!string.IsNullOrEmpty(r.PlayFabId)) target = State.Accounts.FirstOrDefault(a => a.PlayFabId == r.PlayFabId);
            else if (!string.IsNullOrEmpty(r.Username)) target = State.Accounts.FirstOrDefault(a => a.Username != null && Same(a.Username, r.Username));
            else if (!string.IsNullOrEmpty(r.Email)) target = State.Accounts.FirstOrDefault(a => a.Email != null && Same(a.Email, r.Email));
            else if (!string.IsNullOrEmpty(r.TitleDisplayName)) target = FindByDisplayName(r.TitleDisplayName);
            else target = me;
            if (target == null) throw NotFound();
            return new GetAccountInfoResult { AccountInfo = AccountInfo(target, target == me) };
        }

        internal static UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest r)
        {
            var me = Me;
            var name = r.DisplayName;
            if (string.IsNullOrEmpty(name)) throw Invalid("DisplayName", "The DisplayName field is required.");
            if (name.Length < 3 || name.Length > 25) throw Invalid("DisplayName", "DisplayName must be between 3 and 25 characters.");
            var holder = FindByDisplayName(name);
            if (holder != null && holder != me) throw new TitleError(PlayFabErrorCode.NameNotAvailable, "Name not available");
            me.DisplayName = name;
            Changed();
            return new UpdateUserTitleDisplayNameResult { DisplayName = name };
        }
        #endregion

        #region Player data, statistics and events
        internal static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest r)
        {
            var me = Me;
            var now = DateTime.UtcNow;
            foreach (var pair in r.Data ?? new Dictionary<string, string>())
            {
                if (pair.Value == null) me.Data.Remove(pair.Key);
                else me.Data[pair.Key] = new DataEntry { Value = pair.Value, LastUpdated = now, Permission = r.Permission ?? UserDataPermission.Private };
            }
            foreach (var key in r.KeysToRemove ?? new List<string>()) me.Data.Remove(key);
            me.DataVersion++;
            Changed();
            return new UpdateUserDataResult { DataVersion = me.DataVersion };
        }

        internal static GetUserDataResult GetUserData(GetUserDataRequest r, bool readOnly)
        {
            var me = Me;
            var target = string.IsNullOrEmpty(r.PlayFabId) ? me : State.Accounts.FirstOrDefault(a => a.PlayFabId == r.PlayFabId) ?? throw NotFound();
            var data = readOnly ? target.ReadOnlyData : target.Data;
            return new GetUserDataResult { Data = DataRecords(data, r.Keys, publicOnly: target != me), DataVersion = target.DataVersion };
        }

        internal static UpdateSharedGroupDataResult UpdateSharedGroupData(UpdateSharedGroupDataRequest r)
        {
            var me = Me;
            if (string.IsNullOrEmpty(r.SharedGroupId)) throw Invalid("SharedGroupId", "The SharedGroupId field is required.");
            if (!State.SharedGroups.TryGetValue(r.SharedGroupId, out var group))
                State.SharedGroups[r.SharedGroupId] = group = new Dictionary<string, DataEntry>();
            foreach (var pair in r.Data ?? new Dictionary<string, string>())
            {
                if (pair.Value == null) group.Remove(pair.Key);
                else group[pair.Key] = new DataEntry { Value = pair.Value, LastUpdated = DateTime.UtcNow, Permission = r.Permission ?? UserDataPermission.Private };
            }
            foreach (var key in r.KeysToRemove ?? new List<string>()) group.Remove(key);
            Changed();
            return new UpdateSharedGroupDataResult();
        }

        internal static GetPlayerStatisticsResult GetPlayerStatistics(GetPlayerStatisticsRequest r) =>
            new GetPlayerStatisticsResult { Statistics = Statistics(Me, r.StatisticNames) };

        internal static WriteEventResponse WritePlayerEvent(WriteClientPlayerEventRequest r)
        {
            var me = Me;
            if (string.IsNullOrEmpty(r.EventName) || !Regex.IsMatch(r.EventName, "^[A-Za-z0-9_]{1,64}$"))
                throw Invalid("EventName", "EventName must be 1 to 64 letters, digits or underscores.");
            var id = NewId();
            Record("PlayerEvent", me, new { EventId = id, r.EventName, Body = r.Body, Timestamp = r.Timestamp ?? DateTime.UtcNow });
            return new WriteEventResponse { EventId = id };
        }
        #endregion

        #region Title data, news and content
        internal static GetTitleDataResult GetTitleData(GetTitleDataRequest r) => new GetTitleDataResult
        {
            Data = Content.TitleData.Where(p => r.Keys == null || r.Keys.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value),
        };

        internal static GetTitleNewsResult GetTitleNews(GetTitleNewsRequest r) => new GetTitleNewsResult
        {
            News = Content.News.OrderByDescending(n => n.Timestamp).Take(r.Count ?? 10).Select(n => new TitleNewsItem
            {
                NewsId = n.NewsId,
                Title = n.Title,
                Body = AsText(n.Body),
                Timestamp = DateTime.SpecifyKind(n.Timestamp, DateTimeKind.Utc),
            }).ToList(),
        };

        /// <summary>A URL of the file that title.json names for the key (else content/KEY, which may not exist: the download then fails).</summary>
        internal static GetContentDownloadUrlResult GetContentDownloadUrl(GetContentDownloadUrlRequest r)
        {
            if (string.IsNullOrEmpty(r.Key)) throw Invalid("Key", "The Key field is required.");
            var relative = Content.Content.TryGetValue(r.Key, out var file) ? file : Path.Combine("content", r.Key);
            var full = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(DataPath)), relative));
            // The answer is a file URI for a path on the local disk, whereas the service gives an
            // HTTP address on its content delivery network.
            return new GetContentDownloadUrlResult { URL = new Uri(full).AbsoluteUri };
        }

        static string AsText(JToken token) => token == null || token.Type == JTokenType.Null ? null : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        #endregion

        #region Economy
        static string CatalogName(string version) => string.IsNullOrEmpty(version) ? Content.PrimaryCatalog : version;

        static List<CatalogEntry> Catalog(string version) =>
            Content.Catalogs.TryGetValue(CatalogName(version), out var items) ? items : new List<CatalogEntry>();

        internal static GetCatalogItemsResult GetCatalogItems(GetCatalogItemsRequest r) => new GetCatalogItemsResult
        {
            Catalog = Catalog(r.CatalogVersion).Select(e => new CatalogItem
            {
                ItemId = e.ItemId,
                ItemClass = e.ItemClass,
                CatalogVersion = CatalogName(r.CatalogVersion),
                DisplayName = e.DisplayName,
                Description = e.Description,
                VirtualCurrencyPrices = e.VirtualCurrencyPrices == null ? null : new Dictionary<string, uint>(e.VirtualCurrencyPrices),
                CustomData = AsText(e.CustomData),
                Consumable = e.UsageCount == null ? null : new CatalogItemConsumableInfo { UsageCount = e.UsageCount },
                Bundle = Copy(e.Bundle),
            }).ToList(),
        };

        static StoreEntry Store(string storeId, string version) =>
            Content.Stores.FirstOrDefault(s => s.StoreId == storeId && s.CatalogVersion == CatalogName(version))
            ?? throw new TitleError(PlayFabErrorCode.StoreNotFound, "Store not found");

        static Dictionary<string, uint> Prices(StoreItem storeItem, CatalogEntry item) =>
            storeItem.VirtualCurrencyPrices ?? item?.VirtualCurrencyPrices ?? new Dictionary<string, uint>();

        internal static GetStoreItemsResult GetStoreItems(GetStoreItemsRequest r)
        {
            if (string.IsNullOrEmpty(r.StoreId)) throw Invalid("StoreId", "The StoreId field is required.");
            var store = Store(r.StoreId, r.CatalogVersion);
            var catalog = Catalog(store.CatalogVersion);
            return new GetStoreItemsResult
            {
                StoreId = store.StoreId,
                CatalogVersion = store.CatalogVersion,
                MarketingData = Copy(store.MarketingData),
                Store = store.Items.Select(i => new StoreItem
                {
                    ItemId = i.ItemId,
                    VirtualCurrencyPrices = new Dictionary<string, uint>(Prices(i, catalog.FirstOrDefault(c => c.ItemId == i.ItemId))),
                    CustomData = i.CustomData,
                }).ToList(),
            };
        }

        internal static GetUserInventoryResult GetUserInventory(GetUserInventoryRequest r)
        {
            var me = Me;
            return new GetUserInventoryResult { Inventory = Copy(me.Inventory), VirtualCurrency = Balances(me) };
        }

        static ItemInstance Grant(Account account, CatalogEntry item, string version, string currency, uint price, string bundleParent)
        {
            var instance = new ItemInstance
            {
                ItemId = item.ItemId,
                ItemInstanceId = NewId(),
                ItemClass = item.ItemClass,
                CatalogVersion = version,
                DisplayName = item.DisplayName,
                PurchaseDate = DateTime.UtcNow,
                RemainingUses = (int?)item.UsageCount,
                UsesIncrementedBy = (int?)item.UsageCount,
                UnitCurrency = currency,
                UnitPrice = price,
                BundleParent = bundleParent,
            };
            account.Inventory.Add(instance);
            Changed();
            return instance;
        }

        internal static PurchaseItemResult PurchaseItem(PurchaseItemRequest r)
        {
            var me = Me;
            if (string.IsNullOrEmpty(r.ItemId)) throw Invalid("ItemId", "The ItemId field is required.");
            if (string.IsNullOrEmpty(r.VirtualCurrency)) throw Invalid("VirtualCurrency", "The VirtualCurrency field is required.");
            var version = CatalogName(r.CatalogVersion);
            var catalog = Catalog(version);
            var item = catalog.FirstOrDefault(c => c.ItemId == r.ItemId) ?? throw new TitleError(PlayFabErrorCode.ItemNotFound, "Item not found in catalog " + version);
            var prices = item.VirtualCurrencyPrices ?? new Dictionary<string, uint>();
            if (!string.IsNullOrEmpty(r.StoreId))
            {
                var storeItem = Store(r.StoreId, version).Items.FirstOrDefault(i => i.ItemId == r.ItemId)
                    ?? throw new TitleError(PlayFabErrorCode.ItemNotFound, "Item not found in store " + r.StoreId);
                prices = Prices(storeItem, item);
            }
            if (!Content.VirtualCurrencies.ContainsKey(r.VirtualCurrency))
                throw new TitleError(PlayFabErrorCode.InvalidVirtualCurrency, "Invalid virtual currency " + r.VirtualCurrency);
            if (!prices.TryGetValue(r.VirtualCurrency, out var price))
                throw new TitleError(PlayFabErrorCode.WrongVirtualCurrency, "The item cannot be bought with " + r.VirtualCurrency);
            if (r.Price != price)
                throw new TitleError(PlayFabErrorCode.WrongPrice, string.Format("Wrong price: the item costs {0} {1}", price, r.VirtualCurrency));
            var balances = Balances(me);
            if (balances[r.VirtualCurrency] < price)
                throw new TitleError(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");

            AddCurrency(me, r.VirtualCurrency, -(int)price);
            var granted = new List<ItemInstance> { Grant(me, item, version, r.VirtualCurrency, price, null) };
            if (item.Bundle != null)
            {
                foreach (var id in item.Bundle.BundledItems ?? new List<string>())
                {
                    var content = catalog.FirstOrDefault(c => c.ItemId == id);
                    if (content != null) granted.Add(Grant(me, content, version, r.VirtualCurrency, 0, granted[0].ItemInstanceId));
                }
                foreach (var pair in item.Bundle.BundledVirtualCurrencies ?? new Dictionary<string, uint>())
                    AddCurrency(me, pair.Key, (int)pair.Value);
            }
            Record("Purchase", me, new { r.ItemId, r.VirtualCurrency, Price = price, r.StoreId });
            return new PurchaseItemResult { Items = Copy(granted) };
        }

        internal static ConsumeItemResult ConsumeItem(ConsumeItemRequest r)
        {
            var me = Me;
            if (r.ConsumeCount < 1) throw Invalid("ConsumeCount", "ConsumeCount must be at least 1.");
            var instance = me.Inventory.FirstOrDefault(i => i.ItemInstanceId == r.ItemInstanceId)
                ?? throw new TitleError(PlayFabErrorCode.ItemNotFound, "Item instance not found");
            if (instance.RemainingUses == null || instance.RemainingUses < r.ConsumeCount)
                throw new TitleError(PlayFabErrorCode.NoRemainingUses, "The item has not enough uses remaining");
            instance.RemainingUses -= r.ConsumeCount;
            if (instance.RemainingUses == 0) me.Inventory.Remove(instance);
            Changed();
            return new ConsumeItemResult { ItemInstanceId = instance.ItemInstanceId, RemainingUses = instance.RemainingUses.Value };
        }

        /// <summary>Receipt validation: no store here ever took a payment, so every receipt is refused.</summary>
        internal static TitleError UnpaidReceipt(string receipt)
        {
            Record("ReceiptRefused", _session, new { Receipt = receipt });
            return new TitleError(PlayFabErrorCode.InvalidReceipt, "Receipt is not valid: no payment was made");
        }
        #endregion
    }
}
