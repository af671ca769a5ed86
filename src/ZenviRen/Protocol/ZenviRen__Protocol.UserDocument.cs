/*
 * Declares the client-side view of one user's replicated document as a set of readonly table
 * accessors, one for each kind of user data: account and currency, cards, decks, shops, friends,
 * mail, missions, quests and events. Three accessor shapes appear. Singular accessors take only a
 * row type, keyed plural accessors add a key type as the second generic argument, and plural and
 * deque accessors take no key argument. Keys are longs, strings or EvtaRel enum types.
 */
using SilvervineServerEngine;
using SilvervineServerEngine.Client;

namespace ZenviRen.Protocol
{
    public class UserDocument : ClientDocumentBase
    {
        //계정정보 
        public readonly ClientDocumentSingularTableAccessor<AccountRow> Account;
        //이하 계정에 속한 로우
        public readonly ClientDocumentSingularTableAccessor<LoginTimeRow> LoginTime;
        /// <summary>
        /// Singular accessor with no key type, unlike Money and Card below, which carry one.
        /// </summary>
        public readonly ClientDocumentSingularTableAccessor<LevelAndExpRow> LevelAndExp;
        /// <summary>
        /// Money rows are looked up by EvtaRel.MoneyType values instead of a numeric or string id.
        /// </summary>
        public readonly ClientDocumentPluralTableWithKeyAccessor<MoneyRow, EvtaRel.MoneyType> Money;
        //전체카드정보 
        public readonly ClientDocumentPluralTableWithKeyAccessor<CardRow, EvtaRel.CardName> Card;
        //카드정보 연마
        public readonly ClientDocumentPluralTableWithKeyAccessor<CardGrindRow, EvtaRel.CardName> CardGrind;
        //리더카드정보 
        public readonly ClientDocumentPluralTableWithKeyAccessor<LeaderRow, EvtaRel.LeaderName> Leader;
        //덱정보 
        public readonly ClientDocumentPluralTableAccessor<DeckRow> Deck;
        //덱의 구성에 대한 데이터 
        public readonly ClientDocumentSingularTableAccessor<DeckStructureRow> DeckStructure;
        //스토리 진행정보
        public readonly ClientDocumentPluralTableWithKeyAccessor<StoryRow, string> Story;
        //트라이얼(수련장) 진행상태
        public readonly ClientDocumentSingularTableAccessor<TrialRow> Trial;
        //상점
        public readonly ClientDocumentPluralTableWithKeyAccessor<ShopRow, string> Shop;
        /// <summary>
        /// Shop items are a separate table from Shop, keyed by their own string, and nothing in
        /// this class links an item to its shop.
        /// </summary>
        public readonly ClientDocumentPluralTableWithKeyAccessor<ShopItemRow, string> ShopItem;
        //친구요청
        public readonly ClientDocumentPluralTableWithKeyAccessor<FriendRequestRow, long> FriendRequest;
        //친구
        public readonly ClientDocumentPluralTableWithKeyAccessor<FriendRow, long> Friend;
        //시즌전 기록
        public readonly ClientDocumentPluralTableWithKeyAccessor<SeasonRecordRow, string> SeasonRecord;
        //부스터팩 티켓 
        public readonly ClientDocumentPluralTableAccessor<BoosterTicketRow> BoosterTicket;
        //신청카드
        public readonly ClientDocumentSingularTableAccessor<CardRequestRow> CardRequest;
        //신청을 완료한 날짜
        public readonly ClientDocumentSingularTableAccessor<CardRequestDateRow> CardRequestDate;
        //우편
        public readonly ClientDocumentPluralTableAccessor<MailRow> Mail;
        //영수증
        public readonly ClientDocumentDequeTableAccessor<ReceiptRow> Receipt;
        //길드: 일일 스토리지
        public readonly ClientDocumentSingularTableAccessor<GuildDailyStorageRow> GuildDailyStorage;
        //챌린지: 일일 스토리지
        public readonly ClientDocumentSingularTableAccessor<ChallengeDailyStorageRow> ChallengeDailyStorage;
        //데일리 미션
        public readonly ClientDocumentPluralTableWithKeyAccessor<DailyMissionRow, string> DailyMission;
        //챌린지
        public readonly ClientDocumentSingularTableAccessor<ChallengeRow> Challenge;
        //챌린지 시즌 기록
        public readonly ClientDocumentPluralTableWithKeyAccessor<ChallengeSeasonRecordRow, string> ChallengeSeasonRecord;
        //출석 보상
        public readonly ClientDocumentPluralTableWithKeyAccessor<AttendanceRewardRow, EvtaRel.AttendanceRewardType> AttendanceReward;
        //스토리 완료여부
        public readonly ClientDocumentPluralTableWithKeyAccessor<StoryHistoryRow, string> StoryHistory;
        /// <summary>
        /// Singular accessor for the player preferences row; it has no key type, like Account and
        /// Trial.
        /// </summary>
        public readonly ClientDocumentSingularTableAccessor<PlayerPrefsRow> PlayerPrefs;
        //단계별 보상
        public readonly ClientDocumentPluralTableWithKeyAccessor<ProgressRewardRow, string> ProgressRewardRow;
        //이하 도감
        //조회한 카드
        public readonly ClientDocumentPluralTableWithKeyAccessor<SeenCardRow, EvtaRel.CardName> SeenCard;
        //이하 업적/획득 퀘스트
        //보고한 업적
        public readonly ClientDocumentPluralTableWithKeyAccessor<AchievementRecordRow, string> AchievementRecord;
        //획득 퀘스트
        public readonly ClientDocumentPluralTableWithKeyAccessor<QuestRow, EvtaRel.QuestKey> Quest;
        //이하 에피소드 이벤트
        //진행중인 이벤트 진행 상태
        public readonly ClientDocumentSingularTableAccessor<PlayingEventStageRow> PlayingEventStage;
        //이벤트 스테이지 기록 
        public readonly ClientDocumentPluralTableWithKeyAccessor<EventStageRecordRow, string> EventStageRecord;
        //한번 쓴 쿠폰코드
        public readonly ClientDocumentPluralTableWithKeyAccessor<CouponHistoryRow, string> CouponHistory;
        //이벤트 플래그
        public readonly ClientDocumentSingularTableAccessor<EventFlagRow> EventFlag;
        //데일리 로그인 보상
        public readonly ClientDocumentSingularTableAccessor<DailyRewardRow> DailyReward;
        //카드기부기록
        public readonly ClientDocumentSingularTableAccessor<CardDonationHistoryRow> CardDonationHistory;

        /// <summary>
        /// Each user document gets its own new DatabaseMetadata, and the constructor only forwards
        /// the doc id, that metadata and the replication callback to ClientDocumentBase, with no
        /// setup of its own.
        /// </summary>
        public UserDocument(long docId, Silvervine.Collection.IDatabaseReplicationClientCallback callback) : base(docId, new DatabaseMetadata(), callback) { }
    }
}
