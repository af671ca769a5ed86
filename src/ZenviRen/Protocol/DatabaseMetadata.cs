/*
 * Maps database row types to integer type ids and back, and creates empty row instances from an
 * id. GetTypeId(Type) walks a chain of type comparisons. GetType(int) and CreateRow(int) switch on
 * the id. GetTypeId<T> reads a per-type cached value that the nested TypeId<T> static constructor
 * fills in. All four mappings list the same row types with the same ids, so adding or renumbering
 * a row type means editing all four in step; a mismatch would make a row round-trip to a different
 * id or type.
 */
using System;
using ZenviRen.Protocol;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
    /// <summary>
    /// Implements IDatabaseMetadata with hard-coded tables and no fields, so every answer comes
    /// from constants and cannot change at runtime.
    /// </summary>
    class DatabaseMetadata: IDatabaseMetadata
    {
        // 테이블 타입으로 typeId 구하기. 이건 빠른 버전입니다.
        public int GetTypeId<T>() where T: IRow
        {
            // Reading Value triggers the TypeId<T> static constructor once for that closed type;
            // after that each call is a plain static field read with no comparisons. For example,
            // GetTypeId<CardRow>() yields 2100000107, the same id the Type overload returns for
            // typeof(CardRow).
            return TypeId<T>.Value;
        }

        // 아래꺼는 느린 버전입니다.
        public int GetTypeId(Type type)
        {
            // Comparisons run top to bottom and stop at the first match, so cost grows with
            // position: typeof(AccountRow) needs one check, typeof(CardRow) five and
            // typeof(SeasonRow) all 47. Only exact type equality is tested, so a subclass of a
            // listed row type matches nothing. A null type fails every check and then throws
            // NullReferenceException from the ToString call in the throw, instead of
            // ArgumentException.
            if(type == typeof(AccountRow)) return 2100000001;
            if(type == typeof(LevelAndExpRow)) return 2100000004;
            if(type == typeof(MoneyRow)) return 2100000007;
            if(type == typeof(LoginTimeRow)) return 2100000008;
            if(type == typeof(CardRow)) return 2100000107;
            if(type == typeof(CardGrindRow)) return 2100000118;
            if(type == typeof(LeaderRow)) return 2100000115;
            if(type == typeof(DeckRow)) return 2100000113;
            if(type == typeof(DeckStructureRow)) return 2100000114;
            if(type == typeof(StoryRow)) return 2100000104;
            if(type == typeof(TrialRow)) return 2100000135;
            if(type == typeof(ShopRow)) return 2100000112;
            if(type == typeof(ShopItemRow)) return 2100000149;
            if(type == typeof(FriendRequestRow)) return 2100000105;
            if(type == typeof(FriendRow)) return 2100000106;
            if(type == typeof(SeasonRecordRow)) return 2100000116;
            if(type == typeof(BoosterTicketRow)) return 2100000122;
            if(type == typeof(CardRequestRow)) return 2100000123;
            if(type == typeof(CardRequestDateRow)) return 2100000162;
            if(type == typeof(MailRow)) return 2100000117;
            if(type == typeof(ReceiptRow)) return 2100000160;
            if(type == typeof(GuildDailyStorageRow)) return 2100000128;
            if(type == typeof(ChallengeDailyStorageRow)) return 2100000145;
            if(type == typeof(DailyMissionRow)) return 2100000129;
            if(type == typeof(ChallengeRow)) return 2100000130;
            if(type == typeof(ChallengeSeasonRecordRow)) return 2100000131;
            if(type == typeof(AttendanceRewardRow)) return 2100000132;
            if(type == typeof(StoryHistoryRow)) return 2100000136;
            if(type == typeof(PlayerPrefsRow)) return 2100000143;
            if(type == typeof(ProgressRewardRow)) return 2100000147;
            if(type == typeof(SeenCardRow)) return 2100000152;
            if(type == typeof(AchievementRecordRow)) return 2100000154;
            if(type == typeof(QuestRow)) return 2100000155;
            if(type == typeof(PlayingEventStageRow)) return 2100000157;
            if(type == typeof(EventStageRecordRow)) return 2100000156;
            if(type == typeof(CouponHistoryRow)) return 2100000169;
            if(type == typeof(EventFlagRow)) return 2100000171;
            if(type == typeof(DailyRewardRow)) return 2100000163;
            if(type == typeof(CardDonationHistoryRow)) return 2100000173;
            // Guild row types start here in the list, but their ids interleave with the others
            // (2100000108 comes right after CardRow's 2100000107), so list position says nothing
            // about id order.
            if(type == typeof(GuildAccountRow)) return 2100000108;
            if(type == typeof(GuildLevelAndExpRow)) return 2100000161;
            if(type == typeof(GuildMemberRow)) return 2100000109;
            if(type == typeof(GuildJoinRequestRow)) return 2100000110;
            if(type == typeof(GuildChatRow)) return 2100000158;
            if(type == typeof(SeasonInfoRow)) return 2100000127;
            if(type == typeof(ScheduleRow)) return 2100000124;
            if(type == typeof(SeasonRow)) return 2100000125;
            // Reached only when no comparison above matched; the message carries the type's name
            // so the unregistered type can be identified.
            throw new ArgumentException("테이블 타입이 아닙니다: " + type.ToString());
        }

        /// <summary>
        /// Reverse of GetTypeId: an id maps back to its row type, e.g. 2100000113 gives
        /// typeof(DeckRow). The ids are not contiguous (2100000001, 2100000004, 2100000007, ...),
        /// so each one needs its own case.
        /// </summary>
        public Type GetType(int typeId)
        {
            switch(typeId)
            {
                case 2100000001: return typeof(AccountRow);
                case 2100000004: return typeof(LevelAndExpRow);
                case 2100000007: return typeof(MoneyRow);
                case 2100000008: return typeof(LoginTimeRow);
                case 2100000107: return typeof(CardRow);
                case 2100000118: return typeof(CardGrindRow);
                case 2100000115: return typeof(LeaderRow);
                case 2100000113: return typeof(DeckRow);
                case 2100000114: return typeof(DeckStructureRow);
                case 2100000104: return typeof(StoryRow);
                case 2100000135: return typeof(TrialRow);
                case 2100000112: return typeof(ShopRow);
                case 2100000149: return typeof(ShopItemRow);
                case 2100000105: return typeof(FriendRequestRow);
                case 2100000106: return typeof(FriendRow);
                case 2100000116: return typeof(SeasonRecordRow);
                case 2100000122: return typeof(BoosterTicketRow);
                case 2100000123: return typeof(CardRequestRow);
                case 2100000162: return typeof(CardRequestDateRow);
                case 2100000117: return typeof(MailRow);
                case 2100000160: return typeof(ReceiptRow);
                case 2100000128: return typeof(GuildDailyStorageRow);
                case 2100000145: return typeof(ChallengeDailyStorageRow);
                case 2100000129: return typeof(DailyMissionRow);
                case 2100000130: return typeof(ChallengeRow);
                case 2100000131: return typeof(ChallengeSeasonRecordRow);
                case 2100000132: return typeof(AttendanceRewardRow);
                case 2100000136: return typeof(StoryHistoryRow);
                case 2100000143: return typeof(PlayerPrefsRow);
                case 2100000147: return typeof(ProgressRewardRow);
                case 2100000152: return typeof(SeenCardRow);
                case 2100000154: return typeof(AchievementRecordRow);
                case 2100000155: return typeof(QuestRow);
                case 2100000157: return typeof(PlayingEventStageRow);
                case 2100000156: return typeof(EventStageRecordRow);
                case 2100000169: return typeof(CouponHistoryRow);
                case 2100000171: return typeof(EventFlagRow);
                case 2100000163: return typeof(DailyRewardRow);
                case 2100000173: return typeof(CardDonationHistoryRow);
                case 2100000108: return typeof(GuildAccountRow);
                case 2100000161: return typeof(GuildLevelAndExpRow);
                case 2100000109: return typeof(GuildMemberRow);
                case 2100000110: return typeof(GuildJoinRequestRow);
                case 2100000158: return typeof(GuildChatRow);
                case 2100000127: return typeof(SeasonInfoRow);
                case 2100000124: return typeof(ScheduleRow);
                case 2100000125: return typeof(SeasonRow);
            }
            // Unlike GetTypeId and CreateRow, an unknown id here yields null rather than an
            // exception, so callers must check the result before using it.
            return null;
        }

        /// <summary>
        /// Returns a new default-constructed row of the same type GetType gives for the id; e.g.
        /// CreateRow(2100000117) returns a new MailRow. Each call allocates a fresh object, so two
        /// calls with the same id never share an instance.
        /// </summary>
        public IRow CreateRow(int typeId)
        {
            switch(typeId)
            {
                case 2100000001: return new AccountRow();
                case 2100000004: return new LevelAndExpRow();
                case 2100000007: return new MoneyRow();
                case 2100000008: return new LoginTimeRow();
                case 2100000107: return new CardRow();
                case 2100000118: return new CardGrindRow();
                case 2100000115: return new LeaderRow();
                case 2100000113: return new DeckRow();
                case 2100000114: return new DeckStructureRow();
                case 2100000104: return new StoryRow();
                case 2100000135: return new TrialRow();
                case 2100000112: return new ShopRow();
                case 2100000149: return new ShopItemRow();
                case 2100000105: return new FriendRequestRow();
                case 2100000106: return new FriendRow();
                case 2100000116: return new SeasonRecordRow();
                case 2100000122: return new BoosterTicketRow();
                case 2100000123: return new CardRequestRow();
                case 2100000162: return new CardRequestDateRow();
                case 2100000117: return new MailRow();
                case 2100000160: return new ReceiptRow();
                case 2100000128: return new GuildDailyStorageRow();
                case 2100000145: return new ChallengeDailyStorageRow();
                case 2100000129: return new DailyMissionRow();
                case 2100000130: return new ChallengeRow();
                case 2100000131: return new ChallengeSeasonRecordRow();
                case 2100000132: return new AttendanceRewardRow();
                case 2100000136: return new StoryHistoryRow();
                case 2100000143: return new PlayerPrefsRow();
                case 2100000147: return new ProgressRewardRow();
                case 2100000152: return new SeenCardRow();
                case 2100000154: return new AchievementRecordRow();
                case 2100000155: return new QuestRow();
                case 2100000157: return new PlayingEventStageRow();
                case 2100000156: return new EventStageRecordRow();
                case 2100000169: return new CouponHistoryRow();
                case 2100000171: return new EventFlagRow();
                case 2100000163: return new DailyRewardRow();
                case 2100000173: return new CardDonationHistoryRow();
                case 2100000108: return new GuildAccountRow();
                case 2100000161: return new GuildLevelAndExpRow();
                case 2100000109: return new GuildMemberRow();
                case 2100000110: return new GuildJoinRequestRow();
                case 2100000158: return new GuildChatRow();
                case 2100000127: return new SeasonInfoRow();
                case 2100000124: return new ScheduleRow();
                case 2100000125: return new SeasonRow();
            }
            // An id with no case throws ArgumentException carrying the id, whereas GetType returns
            // null for the same input.
            throw new ArgumentException("모르는 typeId 입니다: " + typeId);
        }

        // `GetTypeId<T>`는 이걸 사용합니다.
        // 성능 개선용으로 사용됩니다.
        private static class TypeId<T> where T: IRow
        {
            /// <summary>
            /// Holds the id for the closed type T; a separate static field exists for each row type
            /// used as T.
            /// </summary>
            public static readonly int Value;
            /// <summary>
            /// The static constructor runs once per closed generic type, the first time its Value
            /// is read, and assigns the id of every listed row type, not only T. A row type missing
            /// from this list gets no assignment, so its Value stays 0 instead of throwing as the
            /// Type overload does.
            /// </summary>
            static TypeId()
            {
                // Each pair here must match GetTypeId(Type), GetType and CreateRow; for example,
                // AccountRow is 2100000001 in all four.
                TypeId<AccountRow>.Value = 2100000001;
                TypeId<LevelAndExpRow>.Value = 2100000004;
                TypeId<MoneyRow>.Value = 2100000007;
                TypeId<LoginTimeRow>.Value = 2100000008;
                TypeId<CardRow>.Value = 2100000107;
                TypeId<CardGrindRow>.Value = 2100000118;
                TypeId<LeaderRow>.Value = 2100000115;
                TypeId<DeckRow>.Value = 2100000113;
                TypeId<DeckStructureRow>.Value = 2100000114;
                TypeId<StoryRow>.Value = 2100000104;
                TypeId<TrialRow>.Value = 2100000135;
                TypeId<ShopRow>.Value = 2100000112;
                TypeId<ShopItemRow>.Value = 2100000149;
                TypeId<FriendRequestRow>.Value = 2100000105;
                TypeId<FriendRow>.Value = 2100000106;
                TypeId<SeasonRecordRow>.Value = 2100000116;
                TypeId<BoosterTicketRow>.Value = 2100000122;
                TypeId<CardRequestRow>.Value = 2100000123;
                TypeId<CardRequestDateRow>.Value = 2100000162;
                TypeId<MailRow>.Value = 2100000117;
                TypeId<ReceiptRow>.Value = 2100000160;
                TypeId<GuildDailyStorageRow>.Value = 2100000128;
                TypeId<ChallengeDailyStorageRow>.Value = 2100000145;
                TypeId<DailyMissionRow>.Value = 2100000129;
                TypeId<ChallengeRow>.Value = 2100000130;
                TypeId<ChallengeSeasonRecordRow>.Value = 2100000131;
                TypeId<AttendanceRewardRow>.Value = 2100000132;
                TypeId<StoryHistoryRow>.Value = 2100000136;
                TypeId<PlayerPrefsRow>.Value = 2100000143;
                TypeId<ProgressRewardRow>.Value = 2100000147;
                TypeId<SeenCardRow>.Value = 2100000152;
                TypeId<AchievementRecordRow>.Value = 2100000154;
                TypeId<QuestRow>.Value = 2100000155;
                TypeId<PlayingEventStageRow>.Value = 2100000157;
                TypeId<EventStageRecordRow>.Value = 2100000156;
                TypeId<CouponHistoryRow>.Value = 2100000169;
                TypeId<EventFlagRow>.Value = 2100000171;
                TypeId<DailyRewardRow>.Value = 2100000163;
                TypeId<CardDonationHistoryRow>.Value = 2100000173;
                TypeId<GuildAccountRow>.Value = 2100000108;
                TypeId<GuildLevelAndExpRow>.Value = 2100000161;
                TypeId<GuildMemberRow>.Value = 2100000109;
                TypeId<GuildJoinRequestRow>.Value = 2100000110;
                TypeId<GuildChatRow>.Value = 2100000158;
                TypeId<SeasonInfoRow>.Value = 2100000127;
                TypeId<ScheduleRow>.Value = 2100000124;
                // SeasonRow is last in every table; a row type added after it must also be added
                // to the three other mappings.
                TypeId<SeasonRow>.Value = 2100000125;
            }
        }
    }
}
