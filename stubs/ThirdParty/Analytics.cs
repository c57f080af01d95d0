// Stand-in for the analytics service (Analytics, Analytics.Schemas, SkyVu.Common.Analytics): records each event in memory and logs it.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Analytics
{
    /// <summary>One analytics event: its name and its public fields and properties.</summary>
    public abstract class AnalyticsEvent
    {
        protected AnalyticsEvent(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString()
        {
            return Name + " " + Describe(this);
        }

        internal static string Describe(object value)
        {
            var type = value.GetType();
            var members = type.GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => (f.Name, f.GetValue(value)))
                .Concat(type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.Name != "Name" && p.GetIndexParameters().Length == 0)
                    .Select(p => (p.Name, p.GetValue(value))));
            return "{" + string.Join(", ", members.Select(m => m.Item1 + "=" + m.Item2)) + "}";
        }
    }

    public static class AnalyticsManager
    {
        private static readonly List<AnalyticsEvent> _recorded = new List<AnalyticsEvent>();

        /// <summary>Every event recorded so far (since Clear), oldest first.</summary>
        public static IReadOnlyList<AnalyticsEvent> RecordedEvents => _recorded;

        public static void RecordEvent(AnalyticsEvent analyticsEvent)
        {
            _recorded.Add(analyticsEvent);
            Debug.Log("[Analytics] " + analyticsEvent);
        }

        /// <summary>Forgets the recorded events (for tests).</summary>
        public static void Clear()
        {
            _recorded.Clear();
        }
    }
}

namespace Analytics.Schemas
{
    public enum MatchType { team_death_match }
    public enum MatchEndedReason { match_completed }

    public class JoinedMatchmakingEvent : AnalyticsEvent
    {
        public JoinedMatchmakingEvent(int partySize, bool isPrivate, MatchType matchType) : base("joined_matchmaking")
        {
            PartySize = partySize;
            IsPrivate = isPrivate;
            MatchType = matchType;
        }

        public int PartySize { get; }
        public bool IsPrivate { get; }
        public MatchType MatchType { get; }
    }

    public class LeftMatchmakingEvent : AnalyticsEvent
    {
        public enum Reason { match_start, user_abandon }

        public LeftMatchmakingEvent(int partySize, Reason reason, bool isPrivate, MatchType matchType, float timeInMatchmaking) : base("left_matchmaking")
        {
            PartySize = partySize;
            LeftReason = reason;
            IsPrivate = isPrivate;
            MatchType = matchType;
            TimeInMatchmaking = timeInMatchmaking;
        }

        public int PartySize { get; }
        public Reason LeftReason { get; }
        public bool IsPrivate { get; }
        public MatchType MatchType { get; }
        public float TimeInMatchmaking { get; }
    }

    public class JoinedMatchEvent : AnalyticsEvent
    {
        public JoinedMatchEvent(bool isPrivate, string roomName, MatchType matchType, string level, int playerCount) : base("joined_match")
        {
            IsPrivate = isPrivate;
            RoomName = roomName;
            MatchType = matchType;
            Level = level;
            PlayerCount = playerCount;
        }

        public bool IsPrivate { get; }
        public string RoomName { get; }
        public MatchType MatchType { get; }
        public string Level { get; }
        public int PlayerCount { get; }
    }

    /// <summary>One player's summary of a finished match.</summary>
    public class MatchStats
    {
        public bool battleWon;
        public int damageDealt;
        public int deaths;
        public bool isPrivate;
        public int kills;
        public string map;
        public MatchEndedReason matchEndedReason;
        public string matchId;
        public int matchTime;
        public MatchType matchType;
        public int numOpponents;
        public int shotsTaken;
        public int numAllies;
        public string weaponId;

        public override string ToString()
        {
            return AnalyticsEvent.Describe(this);
        }
    }

    public class MatchPlayedEvent : AnalyticsEvent
    {
        public MatchPlayedEvent(MatchStats stats) : base("match_played")
        {
            Stats = stats;
        }

        public MatchStats Stats { get; }
    }

    public class PlayerKillEvent : AnalyticsEvent
    {
        public PlayerKillEvent(bool existingAnnouncerDefault, string matchId, MatchType matchType, string map, string weaponId, Vector3 regularKilledWorldPosition)
            : base("player_kill")
        {
            ExistingAnnouncerDefault = existingAnnouncerDefault;
            MatchId = matchId;
            MatchType = matchType;
            Map = map;
            WeaponId = weaponId;
            KilledWorldPosition = regularKilledWorldPosition;
        }

        public bool ExistingAnnouncerDefault { get; }
        public string MatchId { get; }
        public MatchType MatchType { get; }
        public string Map { get; }
        public string WeaponId { get; }
        public Vector3 KilledWorldPosition { get; }
    }

    public class PlayerDeathEvent : AnalyticsEvent
    {
        public PlayerDeathEvent(bool existingAnnouncerDefault, bool hardcore, string matchId, MatchType matchType, string map, string weaponId, Vector3 worldPosition)
            : base("player_death")
        {
            ExistingAnnouncerDefault = existingAnnouncerDefault;
            Hardcore = hardcore;
            MatchId = matchId;
            MatchType = matchType;
            Map = map;
            WeaponId = weaponId;
            WorldPosition = worldPosition;
        }

        public bool ExistingAnnouncerDefault { get; }
        public bool Hardcore { get; }
        public string MatchId { get; }
        public MatchType MatchType { get; }
        public string Map { get; }
        public string WeaponId { get; }
        public Vector3 WorldPosition { get; }
    }

    /// <summary>A real-money purchase that was validated; the profile is the game's IAP profile.</summary>
    public class IAPCompleted : AnalyticsEvent
    {
        public IAPCompleted(object profile, string transactionId, string receipt, string signature) : base("iap_completed")
        {
            Profile = profile;
            TransactionId = transactionId;
            Receipt = receipt;
            Signature = signature;
        }

        public object Profile { get; }
        public string TransactionId { get; }
        public string Receipt { get; }
        public string Signature { get; }
    }
}

namespace SkyVu.Common.Analytics
{
    /// <summary>The same service under the maker's namespace: records into Analytics.AnalyticsManager.</summary>
    public static class AnalyticsManager
    {
        public static void RecordEvent(global::Analytics.AnalyticsEvent analyticsEvent)
        {
            global::Analytics.AnalyticsManager.RecordEvent(analyticsEvent);
        }
    }
}

namespace SkyVu.Common.Analytics.Schemas
{
    using global::Analytics;

    public class ShopItemDetailsOpenedEvent : AnalyticsEvent
    {
        public ShopItemDetailsOpenedEvent(string screen, string gameItemId) : base("shop_item_details_opened")
        {
            Screen = screen;
            GameItemId = gameItemId;
        }

        public string Screen { get; }
        public string GameItemId { get; }
    }

    public class ShopItemPurchasedEvent : AnalyticsEvent
    {
        public ShopItemPurchasedEvent(string screen, string gameItemId) : base("shop_item_purchased")
        {
            Screen = screen;
            GameItemId = gameItemId;
        }

        public string Screen { get; }
        public string GameItemId { get; }
    }

    public class ShopItemDetailsClosedEvent : AnalyticsEvent
    {
        public ShopItemDetailsClosedEvent(string screen, string gameItemId) : base("shop_item_details_closed")
        {
            Screen = screen;
            GameItemId = gameItemId;
        }

        public string Screen { get; }
        public string GameItemId { get; }
    }
}
