/*
 * Shows a ranking arena panel with two tabs, one listing the top ranked players and one listing
 * reward tiers, and loads more ranking rows as the player scrolls. A Show message opens the panel,
 * keys the received rows by rank, fills the top list, pushes a back-navigation history entry,
 * writes the remaining season time and picks the starting tab. Switching tabs shows only the
 * matching scroll, and the reward list is built from the arena data repository the first time it
 * is needed. Each drag end on the top list starts AddTop100List, which waits for scrolling to stop
 * and, if the view was pulled past the content end, asks RankingArenaModule for the next rows.
 * Those rows are merged into top100Ranks, the sorted state shared by Show, OnChangeTab and the
 * loader.
 */
using ZenviRen.UI.StateSelector;
using ZenviRen.UI.Tab;
using Melvezo;
using SilvervineServerEngine;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.RankingArena
{
    using static ZenviRen.Data.DB;
    using CompetitiveArenaData = ZenviRen.Data.CompetitiveArenaData;
    /// <summary>
    /// Starts hidden and becomes visible only through a Show message; it hides itself again from
    /// the history back callback.
    /// </summary>
    public class RankingArenaInfoUI : MVUIPartBehaviour
    {
        /// <summary>
        /// Background behind the timer text, hidden together with it when the season has no end
        /// time.
        /// </summary>
        [SerializeField] private GameObject bgTimer;
        /// <summary>
        /// 시즌 종료까지 남은 시간
        /// </summary>
        [SceneObject("./Text_Timer")] private Text remainTimeText;

        [SceneObject("./TabMenuGorup")] private TabUI tabUI;

        /// <summary>
        /// 상위 100위까지의 스크롤
        /// </summary>
        [SceneObject("./Top100ScrollRect")] private MVScrollRect top100ScrollRect;

        /// <summary>
        /// 보상 정보에 대한 스크롤
        /// </summary>
        [SceneObject("./RewardScrollRect")] private MVScrollRect rewardScrollRect;

        /// <summary>
        /// 상위 100위까지의 Rank 변 정보들
        /// </summary>
        private SortedDictionary<int, RankingArenaScrollData> top100Ranks;

        /// <summary>
        /// Running load-more job, kept so that a new drag end can cancel it first and only one
        /// loader runs at a time.
        /// </summary>
        private Chore AddTop100ListChore;

        /// <summary>
        /// Scrolls are initialised and the tab listener is registered before ResetIndex, so the
        /// reset can already reach OnChangeTab; the object is then deactivated until Show.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            top100ScrollRect.Init();
            top100ScrollRect.onEndDrag = () =>
            {
                if (AddTop100ListChore != null)
                {
                    AddTop100ListChore.Cancel();
                }

                AddTop100ListChore = Chore.Execute(AddTop100List);
            };
            
            rewardScrollRect.Init();

            tabUI.onValueChange.AddListener(OnChangeTab);
            tabUI.ResetIndex();

            gameObject.SetActive(false);
        }

        [Handler]
        private void Handler(Show msg)
        {
            // 윈도우로 보여준다.
            gameObject.SetActive(true);

            // top100 랭킹 정보를 받아온다.
            Dictionary<int, RankingArenaScrollData> top100RankList = msg.Top100RankList.ToDictionary(x => x.Rank, x => x);

            // Sorted by rank, so Values come out in ascending rank order and Values.Last() is the
            // highest rank loaded so far; ToDictionary above requires each Rank in the message to
            // be unique.
            top100Ranks = new SortedDictionary<int, RankingArenaScrollData>(top100RankList);

            // With no rows SetData is not called, so the scroll keeps whatever it already held.
            if (top100Ranks.Count > 0)
            {
                top100ScrollRect.SetData(top100Ranks.Values.ToList());
            }

            // Registers the panel in the UI history; going back hides the panel and then
            // dispatches CallUpdateHistory so the history view refreshes.
            UIHistoryModule.PushHistory pushHistory = new UIHistoryModule.PushHistory();
            pushHistory.Name = "RankingArenaTopRank";
            pushHistory.NameKey = "Text/RankStanby/TopRankButton";
            pushHistory.OnBack = () =>
            {
                gameObject.SetActive(false);
                {
                    UIHistoryModule.CallUpdateHistory callUpdateHistory = new UIHistoryModule.CallUpdateHistory();
                    callUpdateHistory.Dispatch();
                }
            };
            pushHistory.Dispatch();

            if (msg.EndTime.HasValue)
            {
                // Remaining time is computed in UTC on both sides. For example, 2 days 5 hours
                // left gives DaysAndHours(2, 5), while 3 hours 20 minutes left gives Days 0 and
                // HoursAndMinutes(3, 20).
                var timeSpan = msg.EndTime.Value.ToDateTime(Timezone.UTC) - DateTime.UtcNow;
                if (timeSpan.Days > 0)
                {
                    remainTimeText.SetTextTranslator("Text/RemainTime/DaysAndHours", timeSpan.Days, timeSpan.Hours);
                }
                else
                {
                    remainTimeText.SetTextTranslator("Text/RemainTime/HoursAndMinutes", timeSpan.Hours, timeSpan.Minutes);
                }
            }
            else
            {
                // A season without an end time shows no timer at all.
                remainTimeText.SetActive(false);
                bgTimer.SetActive(false);
            }

            // top100 랭킹이 있다면 Default 를 top100 탭으로 바꾼다.
            tabUI.SetIndex((msg.Top100RankList.Count > 0) ? (int) Tab.Top100 : (int) Tab.Reward, true);
            // The Top100 tab can only be chosen when the message carried at least one ranking row.
            tabUI.SetInteractable((int) Tab.Top100, msg.Top100RankList.Count > 0);
        }

        /// <summary>
        /// Tab indices are the Tab enum values, so 0 is Top100 and 1 is Reward.
        /// </summary>
        private void OnChangeTab(int index)
        {
            // 선택된 탭의 스크롤만 켜 준다.
            top100ScrollRect.SetActive(index == (int) Tab.Top100);
            rewardScrollRect.SetActive(index == (int) Tab.Reward);

            switch ((Tab) index)
            {
                case Tab.Top100:
                        // The ranking scroll is filled here only while it is empty; each Show
                        // refills it. New entries come through UpdateData in AddTop100List.
                        if (top100ScrollRect.GetData().Count == 0)
                        {
                            top100ScrollRect.SetData(top100Ranks.Values.ToList());
                        }

                        if (top100ScrollRect.GetData().Count > 0)
                        {
                            top100ScrollRect.MoveToItem(0, 0.5f);
                        }
                    break;
                case Tab.Reward:
                    // The reward list is built only once; afterwards the existing data is reused.
                    if (rewardScrollRect.GetData().Count == 0)
                    {
                        var reward = new List<RankingArenaRewardData>();
                        foreach (CompetitiveArenaData data in CompetitiveArenaDataRepository.GetAllValues())
                        {
                            // IsMyTier is always false for rows built here.
                            reward.Add(new RankingArenaRewardData(data, false));
                        }

                        // The repository order is reversed before display.
                        reward.Reverse();
                        rewardScrollRect.SetData(reward);
                    }

                    // Each time the tab is opened the list is moved back to its first item.
                    if (rewardScrollRect.GetData().Count > 0)
                    {
                        rewardScrollRect.MoveToItem(0, 0.5f);
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs after every drag end and needs top100Ranks to hold at least one row, because
        /// Values.Last() is read once scrolling has stopped.
        /// </summary>
        private IEnumerator AddTop100List()
        {
            /*
             * 100위권 랭킹 정보는 한번에 받아오지 않는다.
             * 
             * 랭킹 정보를 스크롤링 가능한 부분까지 다 스크롤 해서 뷰포트가 컨텐츠 끝을 넘어서면 서버로 다음 정보를 요청한다.
             */

            // 서버에 요청해야 하는지 여부
            bool needUpdate = false;

            // 스크롤이 멈추지 않았다면 끝까지 기다린다.
            while (top100ScrollRect.velocity != Vector2.zero)
            {
                // 스크롤이 컨텐츠 끝을 넘어섰다면 서버에 요청한다.
                if ((top100ScrollRect.content.anchoredPosition.y + top100ScrollRect.viewport.rect.height) >
                    top100ScrollRect.content.sizeDelta.y)
                {
                    // needUpdate stays true once set. For example, content height 2000, viewport
                    // height 600 and anchored y 1450 give 2050 > 2000, so a request follows even
                    // if the scroll later bounces back.
                    needUpdate = true;
                }

                yield return null;
            }

            if (!needUpdate)
            {
                yield break;
            }

            // 지금까지 받아온 마지막 랭크
            int currentLastRank = top100Ranks.Values.Last().Rank;

            // 지금 스크롤 중인 마지막 랭크
            var lastRankItem = top100ScrollRect.GetItemList().Last() as RankingArenaRankScrollItem;
            // The request starts from the rank of the last item in the scroll's item list.
            int rank = lastRankItem.Rank;
            RankingArenaModule module;

            // No request is made once rank 100 is the last rank loaded.
            if (currentLastRank != 100)
            {
                module = GameSystem.FindModule<RankingArenaModule>();

                module.ReadTopRanking(rank, rankResult =>
                {
                    // Each returned ranker is paired with its user cache entry, looked up by
                    // userId.
                    var ranks = rankResult.result.Select(x => new RankingArenaScrollData(x, rankResult.userCaches[x.userId])).ToList();

                    if (ranks.Any())
                    {
                        int lastRank = ranks.Last().Rank;
                        // Rows are merged only when the response reaches past the current last
                        // rank; AddOrUpdate replaces rows whose rank is already present.
                        if (lastRank > currentLastRank)
                        {
                            // 랭킹에 추가를 한다. (100등을 벗어나는 잉여 랭킹이 추가되는것은 전혀 문제가 없다.)
                            foreach (var item in ranks)
                            {
                                top100Ranks.AddOrUpdate(item.Rank, item);
                            }

                            top100ScrollRect.UpdateData(top100Ranks.Values.ToList());
                        }

                        // Scrolling is stopped whenever the response holds any rows, even if
                        // nothing new was merged.
                        top100ScrollRect.StopMovement();
                    }
                });
            }
        }

        /// <summary>
        /// Top100RankList must not be null, because Show calls ToDictionary and Count on it;
        /// EndTime may be null.
        /// </summary>
        public class Show : MessageBase
        {
            public Timestamp? EndTime;
            public List<RankingArenaScrollData> Top100RankList;
        }

        /// <summary>
        /// Order matters: the values are used directly as tab indices.
        /// </summary>
        public enum Tab
        {
            Top100,
            Reward
        }
    }

    /// <summary>
    /// Read-only row for one ranked player, built from the server ranker and, if one is present,
    /// that player's user cache.
    /// </summary>
    public class RankingArenaScrollData : IScrollItemData
    {
        public readonly int Rank;
        
        public readonly string TierName;
        public readonly string UserName;
        /// <summary>
        /// 대표 카드
        /// </summary>
        public readonly string LeaderCardName;

        public readonly string GuildName;
        public readonly int? GuildLevel;

        /// <summary>
        /// 승점
        /// </summary>
        public readonly int Score;
        public readonly bool IsMyRank;

        public RankingArenaScrollData(ZenviRen.Protocol.PVPRanker ranker, ZenviRen.Protocol.UserCacheItem userCache)
        {
            Rank = ranker.rank;
            TierName = ranker.tier;
            // A cached user name takes precedence over the name sent with the ranking.
            UserName = userCache?.userName ?? ranker.userName;
            // The representative card is the profile image the player chose, else the leader of the ranked deck.
            LeaderCardName = userCache?.profileImage ?? ranker.deck?.LeaderCard;
            GuildName = userCache?.guildName;
            GuildLevel = userCache?.guildLevel;
            Score = ranker.score;
            // When ServerDataModule is not found the right side is null and the row is not marked
            // as the player's own.
            IsMyRank = ranker.userId == GameSystem.FindModule<MVTCG.Network.ServerDataModule>()?.UserId;
        }
    }


    /// <summary>
    /// Recycled row view that also records the rank it shows, which AddTop100List reads from the
    /// last item.
    /// </summary>
    public class RankingArenaRankScrollItem : ScrollItem
    {
        [SerializeField] private TextTranslator scoreText;
        [SceneObject("./")]
        private StateSelector_V3 selector;

        [SceneObject("./Text_RankNumber")]
        private Text rankText;

        [SceneObject("./TierIcon")]
        private StateSelector_V3 tierSelector;

        [SceneObject("./CARD_Leader")]
        private CardView cardLeader;

        [SceneObject("./Text_UserName")]
        private Text userNameText;

        [SceneObject("./Text_GuildName")]
        private Text guildNameText;

        [SceneObject("./Text_GuildLevel")]
        private Text guildLevelText;

        /// <summary>
        /// 랭크
        /// </summary>
        public int Rank { get; private set; }

        public override void SetData(IScrollItemData scrollData)
        {
            // Expects a RankingArenaScrollData; its fields are read directly below without a null
            // check.
            var data = scrollData as RankingArenaScrollData;

            if (data.IsMyRank == true)
            {
                selector.Set("MyRankingItem");
            }
            else
            {
                selector.Set("Default");
            }

            // The tier icon state comes from the arena data entry found by the row's tier name.
            tierSelector.Set(CompetitiveArenaDataRepository.Find(data.TierName).Icon);

            // Stored before the texts are set so that AddTop100List can read the rank back from
            // the item.
            Rank = data.Rank;

            // 랭크를 설정한다.
            FontManager.CheckDefaultFont(rankText).text = data.Rank.ToString();
            
            FontManager.CheckDefaultFont(userNameText).text = data.UserName;

            FontManager.CheckDefaultFont(guildNameText).text = data.GuildName;
            // A guild level of 7 shows as "LV. 7"; rows without a guild level show an empty
            // string.
            FontManager.CheckDefaultFont(guildLevelText).text = data.GuildLevel.HasValue ? $"LV. {data.GuildLevel.Value}" : String.Empty;

            // The score is set as the format argument and ApplyTranslate then renders the
            // translated text with it.
            scoreText.SetStringFormatArgs(data.Score);
            scoreText.ApplyTranslate();

            var leaderCardData = CardDataRepository.GetCardData(data.LeaderCardName);
            // If no card data matches the name, the card view is left as it was.
            if (leaderCardData != null)
            {
                cardLeader.Set(leaderCardData);
            }
        }
    }

    /// <summary>
    /// One reward tier row; IsMyTier decides whether the row matches the player's current tier.
    /// </summary>
    public class RankingArenaRewardData : IScrollItemData
    {
        public CompetitiveArenaData CompetitiveArenaData;

        /// <summary>
        /// 지금 티어에 해당되는지 체크한다.
        /// </summary>
        public bool IsMyTier;

        public RankingArenaRewardData(CompetitiveArenaData competitiveArenaData, bool isMyTier)
        {
            CompetitiveArenaData = competitiveArenaData;
            IsMyTier = isMyTier;
        }
    }
}
