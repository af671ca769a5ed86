/*
 * Tracks red-dot notification flags for game content and menus. Each Update method reads another
 * module, server data, a query message or an RPC result, then calls UpdateIndicator, which routes
 * to SetGuildIndicator or SetContentIndicator. Those methods save the flag to player prefs, store
 * it in IndicatorData.ContentStatus, and recompute the parent bottom-menu dot; the bottom-menu
 * message is dispatched only when that dot's value changes. Card and leader dots are kept per item
 * under prefixed keys and in in-memory sets, and the deck-editor menu dot is recomputed after they
 * change. InitModule must run before anything else, because it creates IndicatorData and caches
 * the module references most methods use.
 */
using ZenviRen.Data;

namespace ZenviRen.ReddotIndicator
{
    using static ZenviRen.Data.DB;
    using ZenviRen.DailyMission;
    using ZenviRen.Protocol;
    using static ZenviRen.Protocol.GuildChat_ReadRecentChatItems;
    using static ZenviRen.Protocol.SilvervineRPC;
    using ZenviRen.UI;
    using ZenviRen.UI.Guild;
    using ZenviRen.UI.MainMenu;
    using ZenviRen.UI.Modal;
    using ZenviRen.UI.Shop;
    using EvtaRel;
    using Melvezo;
    using MVTCG.Network;
    using SilvervineServerEngine;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class ReddotIndicatorModule : Module
    {
        #region Static Memeber
        public static readonly string NEW_MARK_ON = "NewMarkOn";

        public static readonly string NEW_MARK_OFF = "NewMarkOff";
        #endregion // Static Memeber

        #region Memeber
        /// <summary>
        /// Prefix for per-content flags saved in player prefs. It is joined with the enum name, so
        /// DailyMission becomes "ContentIndicatorStatus_DailyMission", or with a custom key such as
        /// "IsInGuild".
        /// </summary>
        public readonly string ContentIndicatorKey = "ContentIndicatorStatus_";

        /// <summary>
        /// Prefix for per-card dots, joined with the card's raw name. A key stays in prefs, keeping
        /// the dot across sessions, until RemoveCardIndicator deletes it.
        /// </summary>
        public readonly string CardIndicatorKey = "CardIndicatorStatus_";

        /// <summary>
        /// Prefix for per-leader dots. UpdateLeaderIndicatorStatus writes these keys,
        /// LoadLeaderIndicatorStatus reads them back, and RemoveLeaderIndicator deletes them.
        /// </summary>
        public readonly string LeaderIndicatorKey = "LeaderIndicatorStatus_";

        /// <summary>
        /// Prefix for the card renewal notice, joined with the renewal end time. Only the presence
        /// of the key is checked, so a different end time produces a new key that has not been seen
        /// yet.
        /// </summary>
        public readonly string NoticeIndicatorKey = "NoticeIndicatorKey_";

        /// <summary>
        /// 길드 소유 카드 유무 알림 값 플레이어 프리팹 키
        /// </summary>
        public static readonly string GUILD_CARDREQUESTABLE_PLAYERPREFS_KEY = "guild_card_requestable_notice";

        /// <summary>
        /// 레드닷 데이터
        /// </summary>
        public ReddotIndicatorData IndicatorData { get; private set; }

        /// <summary>
        /// 초기화 여부
        /// </summary>
        public bool IsInit { get; private set; }

        /// <summary>
        /// This and the module references below are set only in InitModule and are null before it
        /// runs.
        /// </summary>
        private ServerDataModule serverData;

        private PlayerPrefsModule playerPrefsModule;

        private ShopModule shopModule;

        private DailyMissionMainModule dailyMissionMainModule;

        private MailModule mailModule;

        private CardModule cardModule;

        private CollectionModule collectionModule;

        private EventNewsModule eventNewsModule;

        /// <summary>
        /// UTC baseline used to decide which cards count as new. A card first created, or last
        /// updated, at or after this time is flagged. The baseline is set at init and moved forward
        /// at the end of each UpdateCardIndicatorStatus call.
        /// </summary>
        private Timestamp newCardTime;
        #endregion // Memeber

        #region Function

        /// <summary>
        /// 모듈 초기화
        /// </summary>
        public void InitModule()
        {
            // Creates fresh in-memory state, so dots restored earlier are lost until the Update
            // and Load methods run again. Values already saved in player prefs are kept.
            IndicatorData = new ReddotIndicatorData();

            serverData = GameSystem.FindModule<ServerDataModule>();
            playerPrefsModule = GameSystem.FindModule<PlayerPrefsModule>();
            shopModule = GameSystem.FindModule<ShopModule>();
            dailyMissionMainModule = GameSystem.FindModule<DailyMissionMainModule>();
            mailModule = GameSystem.FindModule<MailModule>();
            cardModule = GameSystem.FindModule<CardModule>();
            collectionModule = GameSystem.FindModule<CollectionModule>();
            eventNewsModule = GameSystem.FindModule<EventNewsModule>();

            // Cards obtained before this moment are not flagged as new unless prefs already hold a
            // key for them.
            newCardTime = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
            IsInit = true;
        }

        /// <summary>
        /// 모듈 리셋
        /// </summary>
        public void Reset()
        {
            // Only clears the flag. IndicatorData, the cached modules and newCardTime stay as they
            // are.
            this.IsInit = false;
        }

        /// <summary>
        /// 레드닷 갱신
        /// </summary>
        /// <param name="type">레드닷 타입 입니다.</param>
        public void UpdateIndicator(IndicatorData type, bool isIndicate)
        {
            // Guild types go through SetGuildIndicator, which also writes a
            // GuildModule.Guild_State slot and can drop a request while the Guild screen is open.
            // All other types go straight to SetContentIndicator.
            if (type.IsGuildType())
            {
                this.SetGuildIndicator(type, isIndicate);
                return;
            }

            SetContentIndicator(type, isIndicate);
        }

        /// <summary>
        /// 일일 임무 레드닷 체크
        /// </summary>
        public void UpdateDailyMissionIndicator()
        {
            // Returns only when the query was answered and reports the content as locked. If the
            // query is not answered, the check goes ahead as if the content were available.
            UnlockMessage.IsAvailableProgressQuery isAvailableProgressQuery = new UnlockMessage.IsAvailableProgressQuery("DailyMission", false);
            if (isAvailableProgressQuery.Query() && !isAvailableProgressQuery.IsAvailable)
            {
                return;
            }

            // Each completed mission dispatches a ClearGoal alert that points to the main menu's
            // "DailyMission/Show" menu. The dot is on when at least one mission is completed.
            var dailyMissions = this.dailyMissionMainModule.GetCompletedMissions();

            foreach (var item in dailyMissions)
            {
                var misstionName = item.Data.Name;
                AlertGoalModule.ClearGoal message = new AlertGoalModule.ClearGoal();
                message.Name = misstionName;
                message.Comment = LocalizationDataRepository.TranslateText(item.Data.TitleKey);
                message.Move = MVStateModule.State.MainMenu;
                message.Menu = "DailyMission/Show";

                message.Dispatch();
            }

            this.UpdateIndicator(Data.IndicatorData.DailyMission, dailyMissions.Any());
        }

        /// <summary>
        /// 출석 체크 레드닷 체크
        /// </summary>
        public void UpdateAttendanceIndicatorStatus()
        {
            // Looked up on each call instead of being cached. If the module is missing, the
            // attendance dot is left unchanged.
            var attendanceCheckModule = Melvezo.GameSystem.FindModule<AttendanceCheckModule>();
            if (attendanceCheckModule is null)
            {
                return;
            }

            this.UpdateIndicator(Data.IndicatorData.AttendanceCheck, attendanceCheckModule.HasNotReceivedReward());
        }

        public void UpdateMailIndicatorStatus()
        {
            // The mail dot is on whenever the mailbox is not empty. The shop check runs afterwards
            // because it reads the Mail status that was just set.
            var mails = this.mailModule.GetMails();
            this.UpdateIndicator(Data.IndicatorData.Mail, mails.Any());

            CheckAndUpdateShopIndicator();
        }

        public void UpdateFriendIndicatorStatus()
        {
            // If the friend request query is not answered, the friend dot keeps its current value.
            HasFriendRequestQuery query = new HasFriendRequestQuery();

            if (!query.Query())
            {
                return;
            }

            this.UpdateIndicator(Data.IndicatorData.Friend, query.HasFriendRequest);
        }

        /// <summary>
        /// 길드 입장, 퇴장 체크하여 신규 닷 갱신
        /// </summary>
        public void UpdateGuildIndicatorStatus()
        {
            // The saved "IsInGuild" flag holds the last guild membership seen. When it differs
            // from the account, the new value is saved and the GuildJoin dot is turned on, for
            // both joining and leaving a guild.
            string targetKey = CreateContentIndicatorKey("IsInGuild");
            bool status = playerPrefsModule.GetBool(targetKey);

            bool isInGuild = serverData.User.Account.TryRead().isInGuild;
            if (status == isInGuild)
            {
                return;
            }

            playerPrefsModule.SaveBoolIfChanged_Reddot(targetKey, isInGuild);
            this.UpdateIndicator(Data.IndicatorData.GuildJoin, true);
        }

        /// <summary>
        /// 길드 가입 신청 레드닷 체크
        /// </summary>
        public void UpdateGuildJoinRequestIndicatorStatus()
        {
            // Only guild members go on. The account is read now and captured by the callback, so
            // the member check compares against this snapshot.
            var account = this.serverData.User.Account.TryRead();
            if (account.isInGuild is false)
            {
                return;
            }

            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            GuildHandler guildHandler = rpc.Guild;
            // The result arrives asynchronously. The dot is turned on only when the caller's own
            // member entry has rank CoLeader or higher and there is at least one pending request.
            // This method never turns the dot off.
            guildHandler.SyncAsync(0,
                result =>
                {
                    var guildMemberCanCheck = result.response.users.Find(member => member.userId == account.userId && member.rank >= GuildRank.CoLeader);
                    if (guildMemberCanCheck is null)
                    {
                        return;
                    }

                    if (result.response.requests.Any())
                    {
                        this.UpdateIndicator(Data.IndicatorData.GuildJoinRequest, true);
                    }

                    // Dispatched for any CoLeader-or-higher member, even when there are no
                    // requests, so the join-request UI can refresh.
                    new GuildMessage.UpdateJoinRequestReddotUI().Dispatch();
                },
                (err) => Trace.Error(err.msg)
                );
        }

        /// <summary>
        /// 길드 채팅 레드닷 체크
        /// </summary>
        public void UpdateGuildChatIndicatorStatus()
        {
            // These local lookups shadow the cached fields of the same name.
            var serverData = GameSystem.FindModule<ServerDataModule>();
            bool isInGuild = serverData.User.Account.TryRead().isInGuild;
            if (isInGuild is false)
            {
                return;
            }

            var playerPrefsModule = GameSystem.FindModule<PlayerPrefsModule>();
            // The last read chat id comes from prefs and defaults to 0. The dot turns on when the
            // first returned item has a higher Index; for example, a saved id of 40 and a first
            // item of 42 turn it on. It is never turned off here.
            int lastChatId = playerPrefsModule.GetInt("guild_last_chat_id", 0);

            var rpc = GameSystem.FindModule<RPCModule>();
            rpc.GuildChat.ReadRecentChatItemsAsync(lastChatId,
                ret =>
                {
                    if (ret.items.Any() && ret.items.First().Index > lastChatId)
                    {
                        this.UpdateIndicator(Data.IndicatorData.GuildChat, true);
                    }
                },
                err => Trace.Error(err.msg)
                );
        }

        /// <summary>
        /// 길드 카드 요청 레드닷 체크
        /// 신규 카드가 생기거나 수락 가능한 시간이 되어서 수락 가능한 시간 갱신을 요청한다.
        /// </summary>
        public void UpdateGuildCardRequestableIndicatorStatus()
        {
            var serverData = GameSystem.FindModule<ServerDataModule>();
            bool isInGuild = serverData.User.Account.TryRead().isInGuild;

            if (isInGuild is false)
            {
                return;
            }

            // Prefs flag marking that the requestable dot has already been raised. It stops the
            // dot from being raised again on every call until an expiry resets it.
            bool night = playerPrefsModule.GetBool(GUILD_CARDREQUESTABLE_PLAYERPREFS_KEY);
            bool wrongTime = false;
            var cardRequest = serverData.User.CardRequest.TryRead();

            // 저장된 요청 가능 시간 검사
            if (cardRequest is null)
            {
                wrongTime = true;
            }
            else
            {
                var nowTime = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
                // Once the stored expire time has passed, the flag is reset so the dot can be
                // raised again. While it is still in the future, a ReserveGuidCardRequestAlram
                // with that time is dispatched instead, and no dot is raised.
                if (cardRequest.expire <= nowTime)
                {
                    night = false;
                    wrongTime = true;
                }
                else
                {
                    var reserveGuidCardRequestAlram = new ReserveGuidCardRequestAlram();
                    reserveGuidCardRequestAlram.CardRequestableTime = cardRequest.expire;
                    reserveGuidCardRequestAlram.Dispatch();
                }
            }

            // The dot is raised only when a requestable period is found and the flag is not set.
            // Prefs are saved only when SetBoolWithoutSave returns true. If there is no row and
            // the flag is already set, nothing happens.
            if (wrongTime && !night)
            {
                if (playerPrefsModule.SetBoolWithoutSave(GUILD_CARDREQUESTABLE_PLAYERPREFS_KEY, true))
                {
                    playerPrefsModule.Save();
                }
                this.UpdateIndicator(Data.IndicatorData.GuildCardRequestable, true);
            }
        }

        /// <summary>
        /// 카드 보유 유무 체크하여 신규 닷 갱신
        /// </summary>
        public void UpdateCardIndicatorStatus()
        {
            // Set when any prefs key is written, so that all changes are saved once after the
            // loop.
            bool changed = false;
            var cards = this.cardModule.GetAllCards();
            foreach (var card in cards)
            {
                string cardName = card.cardName.RawValue;
                string targetKey = CreateIndicatorKey(CardIndicatorKey, cardName);

                // For a new card, a key already in prefs only restores the card into CardStatus.
                // Otherwise the card is flagged and saved only if it was first created at or after
                // newCardTime.
                if (this.cardModule.IsNewCard(card))
                {
                    bool status = playerPrefsModule.GetBool_Reddot(targetKey, false);
                    if (status)
                    {
                        IndicatorData.CardStatus.Add(cardName);
                    }
                    else if (card.firstCreatedAt >= newCardTime)
                    {
                        // newCardTime 이후에 획득한 신규 카드
                        playerPrefsModule.SetBoolWithoutSave_Reddot(targetKey, true);
                        IndicatorData.CardStatus.Add(cardName);
                        changed = true;
                    }
                }

                // 레벨업 가능한 카드
                if (CardLevelUpModule.IsUpgradable(cardName))
                {
                    IndicatorData.CardEnhanceStatus.Add(cardName);
                    bool enhanceStatus = playerPrefsModule.GetBool_Reddot(targetKey, false);

                    if (enhanceStatus)
                    {
                        // 신규 강화 가능 카드 이미 갱신됨
                        IndicatorData.CardStatus.Add(cardName);
                        continue;
                    }

                    // A card updated at or after the baseline is flagged under the card key and
                    // counted as a change.
                    if (card.lastUpdatedAt >= this.newCardTime)
                    {
                        // 신규 강화 가능 카드
                        playerPrefsModule.SetBoolWithoutSave_Reddot(targetKey, true);
                        IndicatorData.CardStatus.Add(cardName);
                        changed = true;
                        continue;
                    }
                }
            }
            if (changed)
            {
                playerPrefsModule.Save();
            }

            // Moves the baseline forward, so the next call flags only cards created or updated
            // after this call.
            newCardTime = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);

            // Card dots feed the deck-editor bottom menu, so that dot is recomputed after every
            // pass.
            CheckAndUpdateBottomDeckEditorMenuStatus();
        }

        /// <summary>
        /// 리더 보유 유무 체크하여 신규 닷 갱신
        /// </summary>
        /// <param name="leaderNames">새로 획득한 리더 이름</param>
        public void UpdateLeaderIndicatorStatus(List<string> leaderNames)
        {
            // Each leader passed in is flagged in prefs and in LeaderStatus without any check.
            // Save runs even when the list is empty.
            foreach (var leaderName in leaderNames)
            {
                string targetKey = CreateIndicatorKey(LeaderIndicatorKey, leaderName);
                this.playerPrefsModule.SetBoolWithoutSave_Reddot(targetKey, true);

                IndicatorData.LeaderStatus.Add(leaderName);
            }

            playerPrefsModule.Save();
            CheckAndUpdateBottomDeckEditorMenuStatus();
        }

        /// <summary>
        /// 리더 레드닷 표시 확인용 (레드닷 유지를 위함)
        /// </summary>
        public void LoadLeaderIndicatorStatus()
        {
            // Restores LeaderStatus from prefs for every leader the user owns. Leaders without a
            // saved key are skipped, and no entries are removed.
            var leaders = serverData.User.Leader.ReadAll();

            foreach (var leader in leaders)
            {
                string leaderName = leader.leaderName.RawValue;
                string targetKey = CreateIndicatorKey(LeaderIndicatorKey, leaderName);
                bool status = playerPrefsModule.GetBool_Reddot(targetKey, false);

                if (status is false)
                {
                    continue;
                }

                IndicatorData.LeaderStatus.Add(leaderName);
            }

            CheckAndUpdateBottomDeckEditorMenuStatus();
        }

        /// <summary>
        /// 컬렉션 레드닷 출력 타입별 체크
        /// </summary>
        public void UpdateCollectionIndicatorStatus()
        {
            // An unreceived card-book reward turns on NewCardBook and forces the Mission bottom
            // dot on if it is off. Without such a reward, NewCardBook is turned off, but the
            // Mission dot is not cleared here.
            bool hasNewCardBook = false;
            if (this.collectionModule.HasNotReceivedCardBookReward())
            {
                hasNewCardBook = true;
                if (this.IndicatorData.ContentStatus[Data.IndicatorData.Mission] is false)
                {
                    this.UpdateBottomMenuIndicator(Data.IndicatorData.Mission, true);
                }
            }

            this.UpdateIndicator(Data.IndicatorData.NewCardBook, hasNewCardBook);
        }

        /// <summary>
        /// 카드 파장 공지 레드닷 갱신
        /// </summary>
        public void UpdateNoticeIndicatorStatus()
        {
            bool hasStatus = false;

            // 출현 기간중일 경우
            var cardRenewal = GameSystem.FindModule<CardRenewalModule>();
            // The key is built from the renewal end time, and this method only reads it. The dot
            // shows while the renewal is in its valid time and the key for that end time is
            // absent; otherwise it is turned off.
            Timestamp endTime = CardRenewalDataRepository.EndTime;
            string key = CreateIndicatorKey(NoticeIndicatorKey, endTime.ToString());
            bool isContains = playerPrefsModule.HasKey(key);

            if (cardRenewal.IsValidTime(false) && !isContains)
            {
                hasStatus = true;
            }
            else
            {
                hasStatus = false;
            }

            this.UpdateIndicator(Data.IndicatorData.Notice, hasStatus);
        }

        /// <summary>
        /// 이벤트 퀘스트 레드닷 체크
        /// </summary>
        public void UpdateEventQuestIndicatorStatus()
        {
            // Only news whose LinkTarget is a known event quest group is checked. The quests of
            // that group are scanned in enumeration order.
            var eventNews = this.eventNewsModule.GetEventNewsItems();
            foreach (var news in eventNews)
            {
                string key = news.LinkTarget;
                if (!EventQuestDataRepository.EventQuestGroupDatas.ContainsKey(key))
                {
                    continue;
                }

                var eventQuestDatas = EventQuestDataRepository.EventQuestDatas
                    .Values
                    .Where(x => x.Group == key);

                foreach (var eventQuestData in eventQuestDatas)
                {
                    int clearObjectiveCount = 0;
                    // Counts objectives whose row exists and whose progress has reached its limit.
                    // For example, with 3 objectives of which 2 are done, the count is 2, it does
                    // not equal 3, and the scan of this group stops.
                    int totalObjectiveCount = eventQuestData.ObjectiveDatas.Count;

                    // ?.진행중 퀘스트 개수
                    for (int i = 0; i < totalObjectiveCount; i++)
                    {
                        var missionKey = new QuestKey(QuestType.Mission, eventQuestData.Name, i);
                        var targetRowData = serverData.User.Quest.ReadByKey(missionKey);

                        if (targetRowData != null && targetRowData.progress >= targetRowData.limit)
                        {
                            //미션 클리어
                            clearObjectiveCount++;
                        }
                    }

                    // Stops at the first quest whose objectives are not all cleared, so quests
                    // after it in this group are not checked.
                    if (clearObjectiveCount != totalObjectiveCount)
                    {
                        //하위 미션을 모두 완료하지 않음
                        break;
                    }

                    // ?.그룹 관련 알림
                    var questKey = new QuestKey(QuestType.Quest, eventQuestData.Name, 0);
                    var questRowData = this.serverData.User.Quest.ReadByKey(questKey);

                    // A cleared quest with no row, or one already rewarded, is skipped so that
                    // later quests can still be checked.
                    if (questRowData is null || questRowData.rewarded)
                    {
                        continue;
                    }

                    // Marks both the group and the quest, dispatches an alert that moves to event
                    // mode, and stops at the first cleared quest that has not been rewarded.
                    this.eventNewsModule.AddReddot(key);
                    this.eventNewsModule.AddReddot(eventQuestData.Name);

                    AlertGoalModule.ClearGoal message = new AlertGoalModule.ClearGoal();
                    message.Name = eventQuestData.Name;
                    message.Comment = LocalizationDataRepository.TranslateText(eventQuestData.TitleKey);
                    message.Move = MVStateModule.State.EventMode;
                    message.Dispatch();

                    break;
                }

                // Groups that have products also get their own group-level row, QuestGroup with
                // index 0. It triggers an alert and a reddot when its progress has reached its
                // limit and it has not been rewarded.
                var eventQuestGroupData = EventQuestDataRepository.EventQuestGroupDatas[key];
                if (eventQuestGroupData.ProductDatas.Any())
                {
                    //패키지 보상
                    var groupKey = new QuestKey(QuestType.QuestGroup, key, 0);
                    var questRowData = this.serverData.User.Quest.ReadByKey(groupKey);
                    var reset = questRowData != null && questRowData.progress >= questRowData.limit && !questRowData.rewarded;

                    if (reset)
                    {
                        AlertGoalModule.ClearGoal message = new AlertGoalModule.ClearGoal();
                        message.Name = eventQuestGroupData.Name;
                        message.Comment = LocalizationDataRepository.TranslateText(eventQuestGroupData.TitleKey);
                        message.Move = MVStateModule.State.EventMode;
                        message.Dispatch();

                        this.eventNewsModule.AddReddot(eventQuestGroupData.Name);
                    }
                }
            }

            // The EventQuest dot is taken from eventNewsModule.HasReddot after all groups are
            // processed. CleanReddot is called only after that read.
            this.UpdateIndicator(Data.IndicatorData.EventQuest, this.eventNewsModule.HasReddot());
            eventNewsModule.CleanReddot();
        }

        /// <summary>
        /// 이벤트 스테이지 달성 체크
        /// </summary>
        public void UpdateEventStageIndicatorStatus()
        {
            bool changed = false;

            // Day names from DayOfWeek, such as "Monday". News whose LinkTarget contains any of
            // them is skipped by this stage check.
            var dayOfWeay = Enum.GetNames(typeof(DayOfWeek));

            var eventNews = this.eventNewsModule.GetEventNewsItems();
            foreach (var news in eventNews)
            {
                if (dayOfWeay.Any(x => news.LinkTarget.Contains(x)))
                {
                    continue;
                }

                string key = news.LinkTarget;
                // The visible stage groups are fetched again for each news item, using the current
                // UTC time.
                var validStageGroupDatas = EventModeDataRepository.GetVisibleStageGroupDataList(DateTime.UtcNow);
                var stageGroupData = validStageGroupDatas.Find(x => x.Id == key);
                if (stageGroupData is null)
                {
                    continue;
                }

                foreach (int stageId in stageGroupData.StageIdList)
                {
                    var stageData = EventModeDataRepository.GetStageData(stageId);
                    var query = new EventModeModule.GetClearCountQuery();
                    query.StageId = stageId;

                    // A stage makes the dot true when its clear count still allows play, or when
                    // the clear count query is not answered. The first such stage ends both loops.
                    if (query.Query())
                    {
                        if (stageData.IsAvailable(query.ClearCount))
                        {
                            changed = true;
                            break;
                        }
                    }
                    else
                    {
                        changed = true;
                        break;
                    }
                }
                if (changed)
                {
                    break;
                }
            }
            this.UpdateIndicator(Data.IndicatorData.EventStage, changed);
        }

        /// <summary>
        /// 일일 스테이지 달성 체크
        /// </summary>
        public void UpdateDailyStageIndicatorStatus()
        {
            // Same pattern as the daily mission check: skip when the query reports the content
            // locked, otherwise turn the dot on when there is at least one current mission for the
            // EventMode state.
            UnlockMessage.IsAvailableProgressQuery isAvailableProgressQuery = new UnlockMessage.IsAvailableProgressQuery(MVStateModule.State.EventMode, false);
            if (isAvailableProgressQuery.Query() && isAvailableProgressQuery.IsAvailable is false)
            {
                return;
            }

            List<DailyMissionItem> missions = dailyMissionMainModule.GetCurrentMissions(MVStateModule.State.EventMode);
            UpdateIndicator(Data.IndicatorData.DailyStage, missions.Any());
        }

        /// <summary>
        /// 시련패 달성 체크
        /// </summary>
        public void UpdateTrialIndicatorStatus()
        {
            // Current missions for the Operation state drive the Challenge indicator.
            UnlockMessage.IsAvailableProgressQuery isAvailableProgressQuery = new UnlockMessage.IsAvailableProgressQuery(MVStateModule.State.Operation, false);
            if (isAvailableProgressQuery.Query() && isAvailableProgressQuery.IsAvailable is false)
            {
                return;
            }

            List<DailyMissionItem> missions = dailyMissionMainModule.GetCurrentMissions(MVStateModule.State.Operation);
            UpdateIndicator(Data.IndicatorData.Challenge, missions.Any());
        }

        public void UpdateChallengeIndicatorStatus()
        {
            // Current missions for the ArenaPreparation state drive the AdvancedArena indicator.
            UnlockMessage.IsAvailableProgressQuery isAvailableProgressQuery = new UnlockMessage.IsAvailableProgressQuery(MVStateModule.State.ArenaPreparation, false);
            if (isAvailableProgressQuery.Query() && isAvailableProgressQuery.IsAvailable is false)
            {
                return;
            }

            List<DailyMissionItem> missions = dailyMissionMainModule.GetCurrentMissions(MVStateModule.State.ArenaPreparation);
            UpdateIndicator(Data.IndicatorData.AdvancedArena, missions.Any());
        }

        /// <summary>
        /// 아레나 달성 체크
        /// </summary>
        public void UpdateArenaIndicatorStatus()
        {
            // Current missions for the RankStandby state drive the RankPVP indicator.
            UnlockMessage.IsAvailableProgressQuery isAvailableProgressQuery = new UnlockMessage.IsAvailableProgressQuery(MVStateModule.State.RankStandby, false);
            if (isAvailableProgressQuery.Query() && isAvailableProgressQuery.IsAvailable is false)
            {
                return;
            }

            List<DailyMissionItem> missions = dailyMissionMainModule.GetCurrentMissions(MVStateModule.State.RankStandby);
            UpdateIndicator(Data.IndicatorData.RankPVP, missions.Any());
        }

        /// <summary>
        /// 전울 달성 체크
        /// </summary>
        public void UpdateSpecialOpsIndicatorStatus()
        {
            // When the content is locked, a SpecialMission dot that is still on is cleared before
            // returning.
            UnlockMessage.IsAvailableProgressQuery isAvailableProgressQuery = new UnlockMessage.IsAvailableProgressQuery(MVStateModule.State.SpecialMission, false);
            if (isAvailableProgressQuery.Query() && isAvailableProgressQuery.IsAvailable is false)
            {
                if (this.IndicatorData.ContentStatus[Data.IndicatorData.SpecialMission])
                {
                    UpdateIndicator(Data.IndicatorData.SpecialMission, false);
                }

                return;
            }

            List<DailyMissionItem> missions = dailyMissionMainModule.GetCurrentMissions(MVStateModule.State.SpecialMission);

            bool isAvailableMission = missions.Any();
            // The dot is on when there are current missions, an unreceived special card collection
            // reward, or an unreceived star reward. Any of these also forces the Mission bottom
            // dot on if it is off.
            if (isAvailableMission || this.collectionModule.HasNotReceivedCardReward(CollectionType.SpecialCard) || this.collectionModule.HasNotReceivedStarReward())
            {
                isAvailableMission = true;
                if (this.IndicatorData.ContentStatus[Data.IndicatorData.Mission] is false)
                {
                    this.UpdateBottomMenuIndicator(Data.IndicatorData.Mission, true);
                }
            }

            this.UpdateIndicator(Data.IndicatorData.SpecialMission, isAvailableMission);
        }

        /// <summary>
        /// Card신규 갱신 체크 제거
        /// </summary>
        public void RemoveCardIndicator()
        {
            bool dirty = false;
            // Only keys that actually existed and were deleted count as changes and are removed
            // from CardStatus. The card module's pending list is cleared in every case.
            foreach (var cardName in cardModule.RemoveNewCards)
            {
                string targetKey = CreateIndicatorKey(CardIndicatorKey, cardName);
                if (playerPrefsModule.DeleteKeyWithoutSave(targetKey))
                {
                    dirty = true;
                    IndicatorData.CardStatus.Remove(cardName);
                }
            }
            cardModule.RemoveNewCards.Clear();

            if (dirty)
            {
                playerPrefsModule.Save();
                CheckAndUpdateBottomDeckEditorMenuStatus();
            }
        }

        /// <summary>
        /// 리더 레드닷 체크 제거
        /// </summary>
        public void RemoveLeaderIndicator()
        {
            bool dirty = false;
            // Clears the dots of every owned leader, not only the ones that were flagged. Prefs
            // are saved, and the deck-editor dot is recomputed, only when at least one key was
            // deleted.
            var leaders = this.serverData.User.Leader.ReadAll();

            foreach (var leader in leaders)
            {
                var leaderName = leader.leaderName.RawValue;
                string targetKey = CreateIndicatorKey(LeaderIndicatorKey, leaderName);

                if (this.playerPrefsModule.DeleteKeyWithoutSave(targetKey))
                {
                    IndicatorData.LeaderStatus.Remove(leaderName);
                    dirty = true;
                }
            }

            if (dirty)
            {
                playerPrefsModule.Save();
                CheckAndUpdateBottomDeckEditorMenuStatus();
            }
        }


        /// <summary>
        /// 카드 보유 유무 반환
        /// </summary>
        public bool GetCardIndicatorStatus(string cardName)
        {
            return IndicatorData.CardStatus.Contains(cardName);
        }

        /// <summary>
        /// 레벨 업 가능 여부 체크
        /// </summary>
        public bool GetCardEnhanceIndicatorStatus(string cardName, int nextLevelUpGold)
        {
            // Returns false when the gold amount cannot be queried.
            var moneyQuery = new MoneyModule.GetMoneyQuery(MoneyType.Gold.RawValue);
            if (moneyQuery.Query() is false)
            {
                return false;
            }

            // True only when the card is in CardEnhanceStatus, the gold covers the next level-up
            // cost, and the card is below its maximum level. A card that is not owned is treated
            // as level 1. For example, 500 gold, a cost of 300, level 3 and a max of 10 give true.
            if (this.IndicatorData.CardEnhanceStatus.Contains(cardName) &&
                moneyQuery.Money >= nextLevelUpGold)
            {
                var card = this.cardModule.GetCard(cardName);
                var cardData = CardDataRepository.GetCardData(cardName);

                int currentCardLevel = card is null ? 1 : card.level;
                return cardData.maxCardLevel != currentCardLevel;
            }
            return false;
        }

        public bool GetContentStatus(IndicatorData data)
        {
            // Returns false before InitModule has created the data.
            if (this.IndicatorData is null)
            {
                return false;
            }
            return this.IndicatorData.ContentStatus[data];
        }

        /// <summary>
        /// 컨텐츠 레드닷 상황이 변경되면 저장
        /// </summary>
        public void SetContentIndicator(IndicatorData contentData, bool status)
        {
            // The flag is saved and stored in memory first. Mission types then notify the mission
            // menu, and last the parent bottom-menu dot is recomputed from the updated
            // ContentStatus.
            string targetKey = CreateContentIndicatorKey(contentData);
            playerPrefsModule.SaveBoolIfChanged_Reddot(targetKey, status);

            IndicatorData.ContentStatus[contentData] = status;
            if (contentData.IsMissionType())
            {
                var singleton = new ReddotMessage.UpdateMissionMenuIndicatorMessage();
                singleton.Type = contentData;
                singleton.Dispatch();
            }

            CheckBottomMenuIndicatorStatus(contentData.GetBottomMenuIndicatorType());
        }

        public void SetGuildModuleState(IndicatorData contentData, bool status)
        {
            // Each guild type writes its own fixed slot of GuildModule.Guild_State. Any other type
            // leaves the array unchanged.
            switch (contentData)
            {
                case Data.IndicatorData.GuildJoin:
                    GuildModule.Guild_State[0] = status;
                    break;
                case Data.IndicatorData.GuildJoinRequest:
                    GuildModule.Guild_State[1] = status;
                    break;
                case Data.IndicatorData.DonateCard:
                    GuildModule.Guild_State[2] = status;
                    break;
                case Data.IndicatorData.GuildChat:
                    GuildModule.Guild_State[3] = status;
                    break;
                case Data.IndicatorData.GuildCardRequestable:
                    GuildModule.Guild_State[4] = status;
                    break;
                default:
                    break;
            }
        }

        public void SetGuildIndicator(IndicatorData contentData, bool status)
        {
            var mvStateModule = Melvezo.GameSystem.FindModule<MVStateModule>();
            // While the Guild screen is active, requests to turn on GuildChat or
            // GuildCardRequestable are dropped completely, so nothing is saved or stored. Turning
            // a dot off always applies.
            if (status && mvStateModule != null
                && mvStateModule.CurrentState == MVStateModule.State.Guild)
            {
                if (contentData == Data.IndicatorData.GuildChat || contentData == Data.IndicatorData.GuildCardRequestable)
                {
                    return;
                }
            }
            string targetKey = CreateContentIndicatorKey(contentData);
            playerPrefsModule.SaveBoolIfChanged_Reddot(targetKey, status);
            SetGuildModuleState(contentData, status);

            IndicatorData.ContentStatus[contentData] = status;
            CheckBottomMenuIndicatorStatus(contentData.GetBottomMenuIndicatorType());
        }

        /// <summary>
        /// 하단 메뉴 런칭 노티 추가/삭제
        /// </summary>
        public void UpdateBottomMenuIndicator(IndicatorData contendData, bool value)
        {
            if (contendData.IsBottomMenuType())
            {
                // Types without a case keep the Mission button and the None state.
                ButtonType type = ButtonType.Mission;
                MVStateModule.State reqConditionMVState = MVStateModule.State.None;
                switch (contendData)
                {
                    case Data.IndicatorData.Mission:
                        type = ButtonType.Mission;
                        reqConditionMVState = MVStateModule.State.MainMenu;
                        break;
                    case Data.IndicatorData.DeckEditor:
                        type = ButtonType.DeckEditor;
                        reqConditionMVState = MVStateModule.State.DeckEditor;
                        break;
                    case Data.IndicatorData.Guild:
                        type = ButtonType.Community;
                        reqConditionMVState = MVStateModule.State.Guild;
                        break;
                    case Data.IndicatorData.Shop:
                        type = ButtonType.Shop;
                        reqConditionMVState = MVStateModule.State.Shop;
                        break;
                    default:
                        break;
                }

                var available = true;
                // Shop skips the unlock query. For the other buttons, a query that is not answered
                // leaves available as true.
                if (type != ButtonType.Shop)
                {
                    //미션 메뉴는 마지막 미션을 넘긴 시점부터 활성화 이기 때문에 검사가 필요
                    var query = new UnlockMessage.IsAvailableProgressQuery(reqConditionMVState, false);
                    if (query.Query())
                    {
                        available = query.IsAvailable;
                    }
                }

                if (available)
                {
                    // Stored and dispatched only when the value changes. While the menu is locked,
                    // ContentStatus is not updated at all.
                    var currentNoti = this.IndicatorData.ContentStatus[contendData];
                    if (currentNoti != value)
                    {
                        this.IndicatorData.ContentStatus[contendData] = value;

                        ReddotMessage.SetBottomMenuIndictorCall message = new ReddotMessage.SetBottomMenuIndictorCall();
                        message.IndicatorType = contendData;
                        message.Type = type;
                        message.Value = value;
                        message.Dispatch();
                    }
                }
            }
        }

        /// <summary>
        /// 하단메뉴의 상세메뉴의 상황에 맞는 상위 메뉴 레드닷 체크
        /// </summary>
        public void CheckBottomMenuIndicatorStatus(IndicatorData type)
        {
            // Only the Mission, Shop and Guild parents are handled here. DeckEditor is recomputed
            // separately by CheckAndUpdateBottomDeckEditorMenuStatus.
            if (type.IsBottomMenuType())
            {
                switch (type)
                {
                    case Data.IndicatorData.Mission:
                        this.CheckAndUpdateBottomMenuStatus(IndicatorDataExtMethod.IsMissionType, Data.IndicatorData.Mission);
                        break;
                    case Data.IndicatorData.Shop:
                        this.CheckAndUpdateBottomMenuStatus(IndicatorDataExtMethod.IsShopType, Data.IndicatorData.Shop);
                        break;
                    case Data.IndicatorData.Guild:
                        this.CheckAndUpdateBottomMenuStatus(IndicatorDataExtMethod.IsGuildType, type);
                        break;
                }
            }
        }

        /// <summary>
        /// 상점 신상품 보유상태 체크 - 최초 진입
        /// 지정된 기본 상품 중 알림 표시 대상이 있는지 검사
        /// </summary>
        public void CheckAndUpdateShopIndicator()
        {
            bool available = false;
            {
                // Only the two listed shop products are checked. Products with no UI data are
                // skipped, and the first one with ShowIndicator set turns the dot on.
                var availableItems = new HashSet<string>();
                availableItems.Add("G2_Single");
                availableItems.Add("Gold_200");

                //검사 대상 상품 중에 신규 상품이 있으면 레드닷 갱신
                var data = ShopItemDataRepository.Data;
                var entries = data.Values.Where(x => availableItems.Contains(x.Name));
                foreach (var entry in entries)
                {
                    var uiData = this.shopModule.GetShopItemUIData(entry.Name);
                    if (uiData is null)
                    {
                        continue;
                    }

                    if (uiData.ShowIndicator)
                    {
                        available = true;
                        break;
                    }
                }
            }

            //우편함에 상품이 있으면 레드닷 갱신
            if (GetContentStatus(Data.IndicatorData.Mail))
            {
                available = true;
            }

            //상품이 하나도 없으면 레드닷 제거
            if (available is false)
            {
                if (GetContentStatus(Data.IndicatorData.ShopFreeBoosterPackAvaliable))
                {
                    UpdateIndicator(Data.IndicatorData.ShopFreeBoosterPackAvaliable, false);
                }

                if (GetContentStatus(Data.IndicatorData.ShopFreeGoldAvailable))
                {
                    UpdateIndicator(Data.IndicatorData.ShopFreeGoldAvailable, false);
                }
            }

            UpdateIndicator(Data.IndicatorData.ShopItemUpdated, available);
        }

        /// <summary>
        /// The parent dot is true when any ContentStatus entry that passes checkFunc is true, and
        /// false otherwise. The change check is left to UpdateBottomMenuIndicator.
        /// </summary>
        private void CheckAndUpdateBottomMenuStatus(Func<IndicatorData, bool> checkFunc, IndicatorData bottomType)
        {
            bool hasMenuIndicator = false;

            foreach (var content in IndicatorData.ContentStatus)
            {
                IndicatorData type = content.Key;
                if (checkFunc(type) is false)
                {
                    continue;
                }

                if (content.Value is true)
                {
                    hasMenuIndicator = true;
                    break;
                }
            }
            this.UpdateBottomMenuIndicator(bottomType, hasMenuIndicator);
        }

        public void CheckAndUpdateBottomDeckEditorMenuStatus()
        {
            bool hasMenuIndicator = false;

            // Returns early when called before InitModule, for example from the card or leader
            // paths.
            if (this.IndicatorData is null)
            {
                return;
            }

            foreach (var content in this.IndicatorData.ContentStatus)
            {
                var type = content.Key;
                if (type.IsDeckEditorType() is false)
                {
                    continue;
                }
                if (content.Value)
                {
                    hasMenuIndicator = true;
                    break;
                }
            }

            // Per-card and per-leader dots, checked through HasDeckEditorIndicator, also keep the
            // deck-editor menu dot on.
            if (this.IndicatorData.HasDeckEditorIndicator())
            {
                hasMenuIndicator = true;
            }

            this.UpdateBottomMenuIndicator(Data.IndicatorData.DeckEditor, hasMenuIndicator);
        }

        /// <summary>
        /// 레드닷 출력 키 생성
        /// </summary>
        public string CreateContentIndicatorKey(IndicatorData data)
        {
            return CreateIndicatorKey(ContentIndicatorKey, data.ToString());
        }

        /// <summary>
        /// 레드닷 출력 키 생성
        /// </summary>
        public string CreateContentIndicatorKey(string custumKey)
        {
            return CreateIndicatorKey(ContentIndicatorKey, custumKey);
        }

        /// <summary>
        /// 공용 키 생성
        /// </summary>
        public string CreateIndicatorKey(string indicatorKey, string data)
        {
            // Plain concatenation of prefix and suffix, so ("CardIndicatorStatus_", "Knight")
            // gives "CardIndicatorStatus_Knight". Different prefixes keep content, card, leader
            // and notice keys apart.
            return string.Format("{0}{1}", indicatorKey, data);
        }
        #endregion // Function
    }
}
