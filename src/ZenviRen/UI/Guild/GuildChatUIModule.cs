/*
 * Keeps a local, index-ordered cache of guild chat entries and turns the raw chat items read from
 * the guild chat module into view data that it sends to the UI as messages. Handlers for server
 * chat notifications, list requests, sends, card requests and card donations all route their
 * results through ReadChatData. ReadChatData merges items into the cache and moves two cursors:
 * the oldest and newest chat index seen so far. The newest index is passed to every send, request
 * and donate call, so those actions are refused until at least one read has set it. The module
 * also builds the card-request popup list from the player's cards, using the sort and filter state
 * kept here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static ZenviRen.Data.DB;
using ZenviRen.UI.DeckEditor;
using ZenviRen.UI.Modal;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using static Melvezo.ToyModule;
using MVTCG;
using MVTCG.Network;
using MVTCG.UI;
using Silvervine;

namespace ZenviRen.UI.Guild
{
public class GuildChatUIModule : Module
{
    /// <summary>
    /// 서버 데이터 저장소
    /// </summary>
    [Injection]
    private ServerDataModule serverData;

    /// <summary>
    /// Used to look up the player's own copy of a card (CardRow) and to list every owned card for
    /// the request popup.
    /// </summary>
    [Injection]
    private CardModule cardModule;

    [Injection]
    private GuildModule guildModule;

    [Injection]
    private GuildSceneModule guildSceneModule;

    [Injection]
    private GuildChatModule guildChatModule;

    /// <summary>
    /// Cache of converted chat entries, holding at most one entry per ChatIndex and kept sorted by
    /// ascending ChatIndex after every non-empty read. Callers only ever get copies from
    /// GetCopiedChatDataList; the cached objects are changed in place only by the card-request
    /// refresh handler and by the single-item update path.
    /// </summary>
    private List<IChatData> ChatDataList = new List<IChatData>();
    /// <summary>
    /// Smallest chat index seen so far, used as the cursor for loading older history. Null means
    /// nothing has been read since registration or since leaving a guild.
    /// </summary>
    private long? ChatBeforeIndex;
    /// <summary>
    /// Largest chat index seen so far. It is the cursor for reading newer items and is sent with
    /// every send, request-card and donate call. While it is null, those three handlers show the
    /// NOT_IN_GUILD error.
    /// </summary>
    private long? ChatLastIndex;

    /// <summary>
    /// Sort order and filter for the card-request popup, kept here so they survive between openings
    /// of the popup.
    /// </summary>
    private SortType sortType;
    private FilterData filterData;

    public override void OnRegistered()
    {
        // The base registration is called first, before the local defaults are set.
        base.OnRegistered();

        sortType = SortType.Rarity;

        // The filter starts with UseFilter off, every numeric criterion at int.MaxValue, an empty
        // name and the Total card type.
        filterData = new FilterData
        {
            UseFilter = false,
            CardName = string.Empty,
            Cost = int.MaxValue,
            Rarity = int.MaxValue,
            Star = int.MaxValue,
            Level = int.MaxValue,
            CardType = (int)CardType.Total,
            Synergy = int.MaxValue,
            Ability = int.MaxValue,
            Season = int.MaxValue
        };
    }

    [Handler]
    private void OnHander(GuildMessage.JoiningGuild msg)
    {
        // Only a leave event clears state, so the next guild's history is read from scratch. Until
        // a new read sets ChatLastIndex, send, request and donate are rejected. A join event
        // leaves the cache untouched.
        if (msg.IsJoin == false)
        {
            ChatDataList = new List<IChatData>();
            ChatBeforeIndex = null;
            ChatLastIndex = null;
        }
    }

    /// <summary>
    /// 응답 메시지 
    /// UpdateChatItem 요청 처리
    /// </summary>
    /// <param name="msg"></param>
    [Handler]
    private void OnHandler(GuildChatMessage msg)
    {
        // Chat notifications that arrive while not in a guild are dropped silently, without an
        // error popup.
        if (guildModule.IsInGuild == false)
        {
            return;
        }

        // When Update is false, this is a new-message notice: newer items are fetched from
        // ChatLastIndex, and the new entries are announced once as a batch. When Update is true,
        // one existing item changed and is re-read by its index.
        if (msg.Update == false)
        {
            guildChatModule.ReadRecentChatItems(ChatLastIndex, (GuildChatList) =>
            {
                GuildMessage.ReceiveChatData message;
                // Passing false stops ReadChatData from dispatching one ReceiveChatData per item,
                // so the UI gets a single batch message carrying the unread count instead.
                // ReadChatData returns the whole copied cache, so when the cache is not empty the
                // batch holds every cached entry rather than only the newly fetched ones.
                List<IChatData> chatNewDataList = ReadChatData(GuildChatList, false /*모두 읽기 상태에서 메시지 안 쌓임*/);

                // If every fetched item was already cached, nothing is dispatched.
                if (chatNewDataList.Count > 0) // 새로운 메시지 있으면
                {
                    message = new GuildMessage.ReceiveChatData();
                    message.ChatNewDataList = chatNewDataList;
                    message.UnreadChatCount = msg.ChatUpdateCount;
                    message.Dispatch();
                }
            },
            (failReason) =>
            {
                ShowErrorPopup(failReason);
                UnityEngine.Debug.Log("길드 채팅 리스트 읽기 실패, reason : " + failReason);
            });
        }
        else
        {
            guildChatModule.ReadChatItem(msg.ChatIndex, (chatItem) =>
            {
                EvtaRel.ChatItemCardRequest cardRequest = chatItem as EvtaRel.ChatItemCardRequest;
                // A still-valid request is rebuilt so its counts and donate flag are fresh. An
                // invalid one makes the UI remove that row, while the cached entry stays in
                // ChatDataList.
                if (cardRequest.Valid)
                {
                    IChatData chatData = CreateChatData(chatItem);

                    GuildMessage.UpdateChatItem message = new GuildMessage.UpdateChatItem();
                    message.ChatIndex = msg.ChatIndex;
                    message.ChatData = chatData;
                    message.Dispatch();

                    // The cached entry is replaced only if this index was read before. An item the
                    // cache never held is shown by the UI message but is not added to the cache.
                    int index = ChatDataList.FindIndex((data) => { return ((data as IChatData).ChatIndex == chatItem.Index); });
                    if (index != -1)
                    {
                        ChatDataList[index] = chatData;
                    }
                }
                else
                {
                    GuildMessage.RemoveChatItem message = new GuildMessage.RemoveChatItem();
                    message.ChatIndex = msg.ChatIndex;
                    message.Dispatch();
                }
            },
            (failReason) =>
            {
                ShowErrorPopup(failReason);
                UnityEngine.Debug.Log("길드 채팅 업데이트 실패, reason : " + failReason);
            });

            // The card sync is started right after the item read is issued and does not wait for
            // that read's callback. Its success only logs.
            guildChatModule.SyncCardAsync(() =>
            {
                UnityEngine.Debug.Log("카드 업데이트 성공");
            },
            (failReason) =>
            {
                ShowErrorPopup(failReason);
                UnityEngine.Debug.Log("카드 업데이트 실패, reason : " + failReason);
            });
        }
    }

    /// <summary>
    /// 응답 메시지 
    /// • 요청 카드 목록 갱신 요청 처리
    /// </summary>
    /// <param name="msg"></param>
    [Handler]
    private void OnHandler(GuildMessage.UpdateCardRequestChat msg)
    {
        // Recomputes the donate-possible flag for every cached card request and sends each one to
        // the UI, changing the cached objects in place. Other chat types are skipped.
        foreach (IChatData ChatData in ChatDataList)
        {
            // 요청 카드 메시지 업데이트
            if (ChatData.ChatType == ChatType.Request_Card)
            {
                ChatData_RequestCard requestCard = ChatData as ChatData_RequestCard;
                ZenviRen.Data.GuildLevelData guildLevelData = ZenviRen.Data.DB.GuildDataRepository.GuildLevelDataDic[guildSceneModule.MyGuildData.GuildLevel];
                ZenviRen.Protocol.GuildDailyStorageRow guildDailyStorageRow = serverData.User.GuildDailyStorage.TryRead();

                int DailyDonateLimit = guildLevelData.DailyDonateLimit,
                    CurrentGuildMemberDonationCount = 0;
                // The daily donation row counts only when its date equals today's guild-border
                // date. A row from an earlier day is treated as zero donations.
                if (guildDailyStorageRow != null && guildDailyStorageRow.date == EpochDate<EpochDateBorder.BorderGuild>.FromTimestamp(SilvervineServerEngine.Timestamp.FromDateTime(DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC)))
                {
                    CurrentGuildMemberDonationCount = guildDailyStorageRow.cardDonationCount;
                }
                EvtaRel.Data.CardData cardData = ZenviRen.Data.DB.CardDataRepository.GetCardData(requestCard.CardName);
                int CardRarityDonationLimit = guildLevelData.CardDonateList.Find(data => { return data.CardRarity == cardData.rarity; }).Count,
                    CardRarityDonationCountOnServer = 0;
                // Per-request donation counts are keyed by the current guild account and the chat
                // index joined with an underscore, for example account "g1" and index 42 give
                // "g1_42".
                string CurrentGuildMemberDonationCountString = guildModule.CurrentGuildAccount + "_" + requestCard.ChatIndex;
                if (guildSceneModule.CardDonateDic != null && guildSceneModule.CardDonateDic.ContainsKey(CurrentGuildMemberDonationCountString))
                {
                    CardRarityDonationCountOnServer = guildSceneModule.CardDonateDic[CurrentGuildMemberDonationCountString].count;
                }
                // Donating is allowed only while both limits have room. For example, with a daily
                // limit of 5 and 5 donations already made today, the flag is false whatever the
                // per-rarity count is.
                requestCard.Dominateable = CurrentGuildMemberDonationCount < DailyDonateLimit && CardRarityDonationCountOnServer < CardRarityDonationLimit;

                GuildMessage.UpdateChatItem message = new GuildMessage.UpdateChatItem();
                message.ChatIndex = ChatData.ChatIndex;
                message.ChatData = requestCard;
                message.Dispatch();
            }
        }
    }

    /// <summary>
    /// Request/reply handler that returns the whole copied cache after merging newer items. On
    /// failure, only the error popup is shown and the request is never replied to.
    /// </summary>
    [RequestHandler]
    private void OnHandler(GuildMessage.RequestChatDataList msg)
    {
        if (guildModule.IsInGuild == false)
        {
            return;
        }

        guildChatModule.ReadRecentChatItems(ChatLastIndex, (GuildChatList) =>
        {
            msg.ChatDataList = ReadChatData(GuildChatList, false);
            msg.Reply();
        },
        (failReason) =>
        {
            ShowErrorPopup(failReason);
            UnityEngine.Debug.Log("길드 채팅 리스트 읽기 실패, reason : " + failReason);
        });
    }

    [RequestHandler]
    private void OnHandler(GuildMessage.RequestPrevChatDataList msg)
    {
        // A null cursor becomes 0. That means nothing has been read yet, so there is no older page
        // to load and the handler returns without replying.
        long prevIndex = ChatBeforeIndex.GetValueOrDefault();

        if (guildModule.IsInGuild == false || prevIndex <= 0)
        {
            return;
        }

        // Older items are read starting from the oldest known index. The merge then lowers
        // ChatBeforeIndex, so repeated calls page further back.
        guildChatModule.ReadChatItems(prevIndex, (GuildChatList) =>
        {
            msg.ChatDataList = ReadChatData(GuildChatList, false);
            msg.Reply();
        },
        (failReason) =>
        {
            ShowErrorPopup(failReason);
            UnityEngine.Debug.Log("길드 이전 채팅 리스트 읽기 실패, reason : " + failReason);
        });
    }

    /// <summary>
    /// 메시지 전송 요청 처리
    /// </summary>
    /// <param name="msg"></param>
    [Handler]
    private void OnHandler(GuildMessage.SendChatData msg)
    {
        if (guildModule.IsInGuild == false)
        {
            ShowErrorPopup("NOT_IN_GUILD");
            UnityEngine.Debug.Log("길드에 가입되어 있지 않습니다.");
            return;
        }

        // ChatLastIndex is still null before the first successful read and after leaving a guild.
        // This case reuses the NOT_IN_GUILD error.
        if( ChatLastIndex.HasValue == false)
        {
            ShowErrorPopup("NOT_IN_GUILD");
            UnityEngine.Debug.Log("길드에 가입되어 있지 않습니다.");
            return;
        }

        long chatLastIndex = ChatLastIndex.Value;

        guildChatModule.SendChatMessage(chatLastIndex, msg.ChatData.ChatText, (GuildChatList) =>
        {
            // The default notify flag dispatches a ReceiveChatData for each newly merged item,
            // including the player's own sent message. The returned list is not used.
            ReadChatData(GuildChatList);
        },
        (failReason) =>
        {
            ShowErrorPopup(failReason);

            UnityEngine.Debug.Log("길드 채팅 SEND 실패, reason : " + failReason);
        });
    }

    // • 카드 목록 요청 팝업 요청 처리
    [Handler]
    private void OnHandler(GuildMessage.Call_RequestCardListPopup msg)
    {
        // The popup message carries the stored sort type and filter, but its list is always built
        // with SortType.Rarity here.
        RequestCardListPopup.Show message = new RequestCardListPopup.Show();
        message.GuildLevel = guildSceneModule.MyGuildData.GuildLevel;
        message.SortType = this.sortType;
        message.FilterData = this.filterData;

        message.DataList = GetRequestCardScrollDataList(SortType.Rarity, filterData);
        message.Dispatch();
    }

    /// <summary>
    /// 카드 요청 팝업 소트 요청 처리
    /// </summary>
    /// <param name="msg"></param>
    [Handler]
    private void OnHandler(RequestCardListSortPopup.Sort msg) 
    {
        // The new sort type is stored first, so later filter changes and popup openings keep using
        // it.
        this.sortType = msg.SortType;

        RequestCardListPopup.Update message = new RequestCardListPopup.Update();
        message.SortType = msg.SortType;
        message.FilterData = filterData;
        message.DataList = GetRequestCardScrollDataList(msg.SortType, filterData);
        message.Dispatch();
    }

    /// <summary>
    /// 카드 요청 팝업 필터 변경 요청 처리
    /// </summary>
    /// <param name="msg"></param>
    [Handler]
    private void OnHandler(CardFilterPopup.ApplyFilter msg)
    {
        // The filter is stored, and the list is rebuilt with the stored sort type, so sorting and
        // filtering build on each other.
        this.filterData = msg.FilterData;

        RequestCardListPopup.Update message = new RequestCardListPopup.Update();
        message.SortType = sortType;
        message.FilterData = msg.FilterData;
        message.DataList = GetRequestCardScrollDataList(sortType, msg.FilterData);
        message.Dispatch();
    }

    /// <summary>
    /// 카드 요청 메시지 생성 요청 처리
    /// </summary>
    /// <param name="msg"></param>
    [Handler]
    private void OnHandler(GuildMessage.RequestCard msg)
    {
        if (guildModule.IsInGuild == false)
        {
            ShowErrorPopup("NOT_IN_GUILD");
            UnityEngine.Debug.Log("길드에 가입되어 있지 않습니다.");
            return;
        }

        if (ChatLastIndex.HasValue == false)
        {
            ShowErrorPopup("NOT_IN_GUILD");
            UnityEngine.Debug.Log("길드에 가입되어 있지 않습니다.");
            return;
        }

        long chatLastIndex = ChatLastIndex.Value;

        // Throws if the guild's level has no entry in the level table. The same lookup appears in
        // every card-request path here.
        ZenviRen.Data.GuildLevelData guildLevelData
        = ZenviRen.Data.DB.GuildDataRepository.GuildLevelDataDic[guildSceneModule.MyGuildData.GuildLevel];

        var cardData = ZenviRen.Data.DB.CardDataRepository.GetCardData(msg.CardRow.cardName.RawValue);
        ZenviRen.Data.CardRequestData requestData = guildLevelData.CardRequestList.Find(data => { return data.CardRarity == cardData.rarity; });
        int RequestableCardCount = (requestData == null) ? 0 : requestData.Count;

        guildChatModule.RequestCard(chatLastIndex, msg.CardRow.cardName, (GuildChatList) =>
        {
            // Returned chat items are merged with per-item notification, so the new request row
            // shows up at once.
            ReadChatData(GuildChatList, true);

            // A local push of type GuildCardRequest is scheduled with the hour and min fields set
            // to 10 and 0.
            var pushMsg = new Melvezo.ToyModule.ToyLocalPush();
            pushMsg.localPushType = LocalPushType.GuildCardRequest;
            pushMsg.pushMsg = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Push/GuildCardRequest");
            pushMsg.hour = 10;
            pushMsg.min = 0;
            pushMsg.Dispatch();

            // After the chat merge, the player's card request row is re-read from the server data
            // and sent to the UI, followed by a red-dot refresh.
            if (serverData != null)
            {
                GuildChatUI.UpdateCardRequestRow message = new GuildChatUI.UpdateCardRequestRow();
                message.CardRequestRow = serverData.User.CardRequest.TryRead();
                message.Dispatch();
            }
            new ReddotMessage.UpdateGuildCardRequestReddotCall().Dispatch();
        },
        (failReason) =>
        {
            ShowErrorPopup(failReason);

            UnityEngine.Debug.Log("카드 요청 실패, reason : " + failReason);
        });
    }

    /// <summary>
    /// • 카드 지원 요청 처리
    /// </summary>
    /// <param name="msg"></param>
    [Handler]
    private void OnHandler(GuildMessage.SupportCard msg)
    {
        if (guildModule.IsInGuild == false)
        {
            ShowErrorPopup("NOT_IN_GUILD");
            UnityEngine.Debug.Log("길드에 가입되어 있지 않습니다.");
            return;
        }

        if (ChatLastIndex.HasValue == false)
        {
            ShowErrorPopup("NOT_IN_GUILD");
            UnityEngine.Debug.Log("길드에 가입되어 있지 않습니다.");
            return;
        }

        long chatLastIndex = ChatLastIndex.Value;

        // The donate callback receives both the updated chat items and the reward list. Either one
        // can be null and is checked before use.
        guildChatModule.DonateCard(chatLastIndex, msg.ChatIndex, msg.UserID, (GuildChatList, rewardList) =>
        {
            // The guild scene's donation list is reset before anything else runs, so later donate
            // checks do not use the old per-request counts.
            guildSceneModule.InitializeDonateList();

            if (GuildChatList != null)
            {
                ReadChatData(GuildChatList, true);
            }

            // Builds toast text from up to three parts joined by ", ". For example, gold 100 and
            // exp 20 with no guild exp give "+100 <gold text>, +20 <exp text>".
            StringBuilder builder = new StringBuilder();

            //gold
            if (rewardList != null)
            {
                MailRewardData mailReward = rewardList.Find(data => { return data.ProductType == "Gold"; });
                if (mailReward != null)
                {
                    string goldText = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("MissionTargetData/Data/Desc/72FF6CFF5B2D");
                    builder.Append(String.Format("+{0} {1}", mailReward.Count, goldText));
                }

                //exp
                mailReward = rewardList.Find(data => { return data.ProductType == "Exp"; });
                if (mailReward != null)
                {
                    if (builder.ToString().IsNullOrEmpty() == false)
                    {
                        builder.Append(", ");
                    }
                    string expText = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/_workbench_ys37003_3/Canvas/Text/000111FD");
                    builder.Append(String.Format("+{0} {1}", mailReward.Count, expText)); 
                }
            }

            //guild exp
            int? requiredExp = guildModule.LevelExp.requiredExp;
            // The guild-exp part is added only when the guild level data has a nonzero required
            // exp. The amount shown comes from the donation reward table for the donated card's
            // rarity, not from the reward list.
            if(requiredExp.HasValue && (requiredExp.Value != 0 || requiredExp == null))
            {
                if (builder.ToString().IsNullOrEmpty() == false)
                {
                    builder.Append(", ");
                }
                var cardData = ZenviRen.Data.DB.CardDataRepository.GetCardData(msg.CardName);
                ZenviRen.Data.GuildDonationRewardData guildDonationRewardData = ZenviRen.Data.DB.GuildDataRepository.GuildDonationRewardDic[cardData.rarity];
                string guildExpText = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/_workbench_ys37003_3/Canvas/Text/B5F9D14A");
                builder.Append(String.Format("+{0} {1}", guildDonationRewardData.GuildExp, guildExpText));
            }

            // If no reward part was added, no toast is shown.
            if (builder.ToString().IsNullOrEmpty() == false)
            {
                MessagePopupModule.ShowToastMessagePopup message = new MessagePopupModule.ShowToastMessagePopup();
                message.Message = builder.ToString();
                message.Dispatch();
            }
        },
        (failReason) =>
        {
            ShowErrorPopup(failReason);
            UnityEngine.Debug.Log("카드 지원 실패, reason : " + failReason);
        });
    }

    /// <summary>
    /// • 카드 요청 가능 여부 요청
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    [Handler]
    private bool OnHandler(GuildMessage.CardRequestable msg)
    {
        // Returns false when the guild's level defines no request entry for the asked rarity.
        // Otherwise the rarity and weekday rules in CardRequestable decide.
        ZenviRen.Data.GuildLevelData guildLevelData = ZenviRen.Data.DB.GuildDataRepository.GuildLevelDataDic[guildSceneModule.MyGuildData.GuildLevel];
        ZenviRen.Data.CardRequestData requestData
            = guildLevelData.CardRequestList.Find(data => { return data.CardRarity == msg.CardRarity; });

        if (requestData == null)
        {
            return false;
        }

        return CardRequestable(requestData.CardRarity, guildLevelData.RareRequestableDays);
    }

    /// <summary>
    /// 카드 요청 가능 여부 판정
    /// • rare 이상은 오늘 이미 요청했거나 요청 가능 요일이 아니면 요청 불가
    /// • Common은 요일 체크 안 함
    /// </summary>
    /// <param name="cardRarity"></param>
    /// <returns></returns>
    private bool CardRequestable(CardRarity cardRarity, DayOfWeeks requestableDays)
    {
        // Today's date is computed on the card-request border, using the account's timezone
        // offset. It is compared with the stored rare request date and used for the weekday check.
        EpochDate<EpochDateBorder.BorderCardRequest> now = EpochDate<EpochDateBorder.BorderCardRequest>.FromTimestamp(SilvervineServerEngine.Timestamp.FromDateTime(DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC), serverData.User.Account.TryRead().timezoneOffset);
        
        // The order of CardRarity values matters here: Rare and every value above it get the
        // once-per-day and weekday checks.
        if (cardRarity >= CardRarity.CardRarity_Rare)
        {
            // A rare request already made on the same border date blocks any further rare request
            // that day. With no stored row or no date, only the weekday rule applies.
            if (serverData.User.CardRequestDate.TryRead() != null)
            {
                EpochDate<EpochDateBorder.BorderCardRequest>? rareRequestDate = serverData.User.CardRequestDate.TryRead().rareRequestDate;
                if (rareRequestDate.HasValue)
                {
                    if (rareRequestDate.HasValue && rareRequestDate.GetValueOrDefault() == now)
                    {
                        return false;
                    }
                }
            }

            // The border date is turned back into a timestamp and a UTC DateTime, then converted
            // to the device's local time zone. The resulting DayOfWeek must be in requestableDays.
            var rareRequestableTimeStamp = now.ToTimestamp(serverData.User.Account.TryRead().timezoneOffset);
            var dateTimeUtc = rareRequestableTimeStamp.ToDateTime(SilvervineServerEngine.Timezone.UTC);
            var timeLocal = TimeZone.CurrentTimeZone.ToLocalTime(dateTimeUtc);
            
            if (requestableDays.Contains(timeLocal.DayOfWeek))
            {
                return true;
            }
        }

        // 커몬은 일주일 아무때나 요청 가능
        else
        {
            return true;
        }

        // Reached only for rare-or-higher cards whose local weekday is not allowed.
        return false;
    }

    /// <summary>
    /// 길드챗 데이터 가공
    /// </summary>
    /// <param name="GuildChatList"></param>
    /// <param name="NotifyReceiveMsg"></param>
    /// <returns></returns>
    private List<IChatData> ReadChatData(List<GuildChatItem> GuildChatList, bool NotifyReceiveMsg = true)
    {
        // Already cached indices are skipped, but the index cursors below still only widen. This
        // makes it safe to pass overlapping pages.
        foreach (var ChatData in GuildChatList)
        {
            if (ChatDataList.Exists(x => x.ChatIndex == ChatData.Index))
            {
                continue;
            }

            IChatData chatData = CreateChatData(ChatData);
            // CreateChatData returns null for unknown types and for expired or invalid card
            // requests. Such items are not cached or announced, yet their indices still move the
            // cursors.
            if (chatData != null)
            {
                ChatDataList.Add(chatData);

                if (NotifyReceiveMsg)
                {
                    GuildMessage.ReceiveChatData message = new GuildMessage.ReceiveChatData();
                    message.ChatData = chatData;
                    message.Dispatch();
                }
            }

            // The first item ever read sets both cursors. After that, ChatBeforeIndex tracks the
            // minimum index and ChatLastIndex the maximum. For example, reading 5, 3 and 8 into an
            // empty cache gives 3 and 8.
            if (ChatBeforeIndex == null)
            {
                ChatBeforeIndex = ChatData.Index;
            }

            if (ChatLastIndex == null)
            {
                ChatLastIndex = ChatData.Index;
            }

            if (ChatBeforeIndex != null && ChatBeforeIndex > ChatData.Index)
            {
                ChatBeforeIndex = ChatData.Index;
            }

            if (ChatLastIndex != null && ChatLastIndex < ChatData.Index)
            {
                ChatLastIndex = ChatData.Index;
            }
        }

        // The cache is re-sorted by ascending ChatIndex only when something was passed in. Older
        // pages get appended at the end, and this sort puts them back in order.
        if (GuildChatList.Count > 0)
        {

            //Sorting
            ChatDataList.Sort((x, y) =>
            {
                if (x.ChatIndex > y.ChatIndex) return 1;
                else if (x.ChatIndex < y.ChatIndex) return -1;
                else return 0;
            });
        }

        // The caller gets the whole cache as new entry objects, not only the items from this call.
        return GetCopiedChatDataList();
    }

    /// <summary>
    /// 메시지 내용에 따라 다르게 처리해야 함
    /// ChatItemSystem & ChatItemMessage  : 유저의 잡담 혹은 시스템 메시지
    /// ChatItemNotification & ChatItemCardRequest : 길드원 특수 행동 표시 메시지
    /// Guild, Join == 영웅 님이 길드에 가입했습니다.
    /// Guild, Quit == 영웅 님이 길드에서 탈퇴했습니다.
    /// Others, Add == 영웅 님을 길드매니저로 임명했습니다.
    /// Others, Remove == 영웅 님의 길드내 직위를 박탈했습니다.
    /// CardRequest == 영웅 님이 키메라마스터의 카드의 공유를 요청했습니다.
    /// CardRequestCancel == 영웅 님이 요청한 카드 공유를 취소했습니다.
    /// </summary>
    /// <param name="ChatData"></param>
    /// <returns></returns>
    private IChatData CreateChatData(GuildChatItem ChatData)
    {
        // Returns null when the item, the guild scene module or the raw type string is missing.
        // Callers treat null as "skip".
        if (ChatData == null)
        {
            return null;
        }

        if (guildSceneModule == null)
        {
            return null;
        }

        string type = ChatData.RawItem.Type;

        if (type == null)
        {
            return null;
        }

        switch (type)
        {
            case "system":
                // System items become notices that carry only their sub-type, with no parameters.
                EvtaRel.ChatItemSystem chatItemSystem = ChatData as EvtaRel.ChatItemSystem;
                ChatData_Notice noticeChatData = new ChatData_Notice();
                noticeChatData.ChatType = ChatType.Notice;
                noticeChatData.NoticeType = chatItemSystem.SubType;
                noticeChatData.ChatIndex = chatItemSystem.Index;
                return noticeChatData;

            case "notification":
                EvtaRel.ChatItemNotification chatItemNotification = ChatData as EvtaRel.ChatItemNotification;

                // Every sub-type except Join and Quit, including any unknown one, becomes a notice
                // whose parameter is the target user's name. Join and Quit use the sender's name
                // instead. Both branches return, so control never reaches the next case.
                switch (chatItemNotification.SubType)
                {
                    case "Accept":
                    case "AddManager":
                    case "Boot":
                    case "CardRequest":
                    case "CardRequestCancel":
                    case "Disband":
                    case "Leader":
                    case "RemoveManager":
                    default:
                        ChatData_Notice noticeChatData2 = new ChatData_Notice();
                        noticeChatData2.ChatType = ChatType.Notice;
                        noticeChatData2.NoticeType = chatItemNotification.SubType;
                        noticeChatData2.Params = new object[] { chatItemNotification.TargetUserName };
                        noticeChatData2.ChatIndex = chatItemNotification.Index;
                        return noticeChatData2;

                    case "Join":
                    case "Quit":
                        ChatData_Notice noticeChatData3 = new ChatData_Notice();
                        noticeChatData3.ChatType = ChatType.Notice;
                        noticeChatData3.NoticeType = chatItemNotification.SubType;
                        noticeChatData3.Params = new object[] { chatItemNotification.FromUserName };
                        noticeChatData3.ChatIndex = chatItemNotification.Index;
                        return noticeChatData3;
                }

            case "message":
                EvtaRel.ChatItemMessage chatNormalMsg = ChatData as EvtaRel.ChatItemMessage;
                ChatData_Chat chatMessage = new ChatData_Chat();
                // The message is marked Chat_Me when its sender id matches the current user, and
                // Chat otherwise.
                chatMessage.ChatType = (chatNormalMsg.UserId != serverData.UserId) ? ChatType.Chat : ChatType.Chat_Me;
                GuildMemberScrollData CurrentChatMemberData = guildSceneModule.MyGuildData.MemberList.Find(data => { return data.UserID == chatNormalMsg.UserId; });
                // Senders who are not in the cached member list, for example members who have
                // left, get a fixed default icon name.
                if (CurrentChatMemberData != null)
                {
                    chatMessage.CharacterIconName = CurrentChatMemberData.CharacterImg;
                }
                else
                {
                    chatMessage.CharacterIconName = "PlayerMale01";
                }

                chatMessage.CharacterName = chatNormalMsg.UserName;
                chatMessage.ChatText = chatNormalMsg.Message;
                chatMessage.dateTime = chatNormalMsg.Time;
                chatMessage.ChatIndex = chatNormalMsg.Index;

                return chatMessage;

            case "card_request":
                ChatData_RequestCard requestCardData = new ChatData_RequestCard();
                EvtaRel.ChatItemCardRequest chatItemCardRequest = ChatData as EvtaRel.ChatItemCardRequest;
                requestCardData.ChatType = ChatType.Request_Card;
                requestCardData.ChatIndex = chatItemCardRequest.Index;
                requestCardData.UserId = chatItemCardRequest.UserId;
                requestCardData.UserName = chatItemCardRequest.UserName;
                requestCardData.CardName = chatItemCardRequest.CardName.RawValue;
                requestCardData.Count = chatItemCardRequest.Count;
                requestCardData.MaxCount = chatItemCardRequest.MaxCount;
                requestCardData.Expire = chatItemCardRequest.Expire;
                requestCardData.CardRow = cardModule.GetCard(chatItemCardRequest.CardName.RawValue);

                // A request is shown only if the server marks it valid and its expire time is
                // still in the future by UTC. Otherwise the break leads to a null return.
                TimeSpan remainingTime = chatItemCardRequest.Expire.ToDateTime(SilvervineServerEngine.Timezone.UTC) - DateTime.UtcNow;
                if (chatItemCardRequest.Valid && remainingTime.Ticks > 0)
                {
                    requestCardData.IsMyReqeust = serverData.UserId == chatItemCardRequest.UserId;

                    // This is the same donate-limit check as the card-request refresh handler:
                    // today's donations against the daily limit, and this request's donations
                    // against the limit for its rarity.
                    ZenviRen.Data.GuildLevelData guildLevelData = ZenviRen.Data.DB.GuildDataRepository.GuildLevelDataDic[guildSceneModule.MyGuildData.GuildLevel];
                    ZenviRen.Protocol.GuildDailyStorageRow guildDailyStorageRow = serverData.User.GuildDailyStorage.TryRead();
                    int DailyDonateLimit = guildLevelData.DailyDonateLimit,
                        CurrentGuildMemberDonationCount = 0;

                    if (guildDailyStorageRow != null && guildDailyStorageRow.date == EpochDate<EpochDateBorder.BorderGuild>.FromTimestamp(SilvervineServerEngine.Timestamp.FromDateTime(DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC)))
                    {
                        CurrentGuildMemberDonationCount = guildDailyStorageRow.cardDonationCount;
                    }
                    EvtaRel.Data.CardData cardData = ZenviRen.Data.DB.CardDataRepository.GetCardData(requestCardData.CardName);
                    int CardRarityDonationLimit = guildLevelData.CardDonateList.Find(data => { return data.CardRarity == cardData.rarity; }).Count,
                        CardRarityDonationCountOnServer = 0;

                    string CurrentGuildMemberDonationCountString = guildModule.CurrentGuildAccount + "_" + requestCardData.ChatIndex;
                    if (guildSceneModule.CardDonateDic != null && guildSceneModule.CardDonateDic.ContainsKey(CurrentGuildMemberDonationCountString))
                    {
                        CardRarityDonationCountOnServer = guildSceneModule.CardDonateDic[CurrentGuildMemberDonationCountString].count;
                    }
                    requestCardData.Dominateable = CurrentGuildMemberDonationCount < DailyDonateLimit && CardRarityDonationCountOnServer < CardRarityDonationLimit;
                    return requestCardData;
                }
                break;

            case "level_up":
                // The level-up notice uses the fixed type "LevelUp", and its one parameter is the
                // level after the change.
                EvtaRel.ChatItemLevelUp chatItemLevelUp = ChatData as EvtaRel.ChatItemLevelUp;
                ChatData_Notice noticeChatData11 = new ChatData_Notice();
                noticeChatData11.ChatType = ChatType.Notice;
                noticeChatData11.NoticeType = "LevelUp";
                noticeChatData11.Params = new object[] { chatItemLevelUp.LevelAfter };
                noticeChatData11.ChatIndex = chatItemLevelUp.Index;
                return noticeChatData11;
        }
        return null;
    }

    /// <summary>
    /// 채팅 데이터 복사 (클라에서 원본 수정 금지)
    /// </summary>
    /// <returns></returns>
    private List<IChatData> GetCopiedChatDataList()
    {
        // Each entry is rebuilt through its type's constructor that takes an existing instance.
        // Entries whose ChatType is not Chat, Chat_Me, Notice or Request_Card are left out of the
        // result.
        List<IChatData> copiedList = new List<IChatData>();

        foreach (IChatData chatData in ChatDataList)
        {
            switch (chatData.ChatType)
            {
                case ChatType.Chat:
                case ChatType.Chat_Me:
                    copiedList.Add(new ChatData_Chat(chatData as ChatData_Chat));
                    break;
                case ChatType.Notice:
                    copiedList.Add(new ChatData_Notice(chatData as ChatData_Notice));
                    break;
                case ChatType.Request_Card:
                    copiedList.Add(new ChatData_RequestCard(chatData as ChatData_RequestCard));
                    break;
            }
        }

        return copiedList;
    }

    /// <summary>
    /// 카드 요청 가능 카드 목록
    /// </summary>
    /// <param name="sortType"></param>
    private List<RequestCardScrollData> GetRequestCardScrollDataList(SortType sortType, FilterData filterData)
    {
        ZenviRen.Data.GuildLevelData guildLevelData
            = ZenviRen.Data.DB.GuildDataRepository.GuildLevelDataDic[guildSceneModule.MyGuildData.GuildLevel];
        var requestList = guildLevelData.CardRequestList;
        List<ZenviRen.Protocol.CardRow> cardRowList = cardModule.GetAllCards().ToList();

        // Keeps only cards that still need more copies to reach max level, that have a request
        // entry for their rarity in the guild level data, and that pass the rarity and weekday
        // rules. For example, 10 required copies minus 10 extra gives 0, so the card is dropped.
        cardRowList = cardRowList.FindAll(cardRow =>
        {
            var cardData = ZenviRen.Data.DB.CardDataRepository.GetCardData(cardRow.cardName.RawValue);
            int maxLevelCount = ZenviRen.Data.DB.CardLevelUpRepository.GetRequiredCardToMaxLv(cardData.rarity, cardRow.level) - cardRow.extra;
            if (maxLevelCount <= 0)
            {
                return false;
            }

            ZenviRen.Data.CardRequestData requestData = requestList.Find(data => { return data.CardRarity == cardData.rarity; });

            if (requestData == null)
            {
                return false;
            }

            return CardRequestable(requestData.CardRarity, guildLevelData.RareRequestableDays);
        });

        // Sorting runs before filtering, and both work on the same list. FilterCardList replaces
        // the list through its ref parameter.
        CardListHelper.SortCardList(cardRowList, sortType, (cardRow) =>
        {
            return ZenviRen.Data.DB.CardDataRepository.GetCardData(cardRow.cardName.RawValue);
        }, true);

        CardListHelper.FilterCardList(ref cardRowList, filterData, (cardRow) =>
        {
            return ZenviRen.Data.DB.CardDataRepository.GetCardData(cardRow.cardName.RawValue);
        });

        // Splits the cards into rows of up to four. When a row is full, the next loop pass stores
        // it and starts a new row without taking a card. For example, 9 cards give rows of 4, 4
        // and 1, and 8 cards give exactly two rows.
        Queue<ZenviRen.Protocol.CardRow> cardRowQueue = new Queue<ZenviRen.Protocol.CardRow>(cardRowList);

        List<RequestCardScrollData> scrollDataList = new List<RequestCardScrollData>();
        RequestCardScrollData scrollData = new RequestCardScrollData
        {
            CardRowList = new List<ZenviRen.Protocol.CardRow>()
        };

        while (cardRowQueue.Count > 0)
        {
            if (scrollData.CardRowList.Count < 4)
            {
                scrollData.CardRowList.Add(cardRowQueue.Dequeue());
                continue;
            }

            scrollDataList.Add(scrollData);
            scrollData = new RequestCardScrollData
            {
                CardRowList = new List<ZenviRen.Protocol.CardRow>()
            };
        }

        // The last row is added only if it holds any card, so an empty card list gives an empty
        // result.
        if (scrollData.CardRowList.Count > 0)
        {
            scrollDataList.Add(scrollData);
        }

        return scrollDataList;
    }

    private void ShowErrorPopup(string failReason)
    {
        // Pairs a fixed guild-error localization path with the fail reason string and dispatches
        // it as an error popup message.
        var showErrorPopupMessage = new ModalModule.ShowErrorPopupMessage();
        showErrorPopupMessage.LocalizePath = "Text/Guild/Popup/Error/";
        showErrorPopupMessage.FailReason = failReason;
        showErrorPopupMessage.Dispatch();
    }
}
}
