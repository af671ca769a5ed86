/*
 * Runs a ranking-arena panel with three tabs: ranks near the player, a top-100 list, and tier
 * rewards. An Initialize message shows the panel and stores the rank lists. It then shows the
 * player's rank, tier and score, or a no-record view, and starts a countdown to the end time.
 * Changing tabs toggles the three scroll views, fills a view the first time it is shown while
 * empty, and scrolls it to a fixed item. After a drag on the top-100 list, a coroutine waits for
 * scrolling to stop, and if the list overshot its bottom it asks the arena module for more ranks
 * and merges them in by rank.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.UI;
using ZenviRen.UI.StateSelector;
using ZenviRen.UI.Tab;
using Melvezo;
using MVTCG.Network;
using SilvervineServerEngine;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.RankingArena
{
    using static ZenviRen.Data.DB;
    public class RankingArenaUI : MVUIPartBehaviour
    {
        [SerializeField] private GameObject noRecord;
        [SerializeField] private GameObject recordGroup;
        [SceneObject("./TabUI")] TabUI tabUI;
        [SceneObject("./MyRankScrollRect")] MVScrollRect myRankScrollRect;
        [SceneObject("./Top100ScrollRect")] MVScrollRect top100ScrollRect;
        [SceneObject("./RewardScrollRect")] MVScrollRect rewardScrollRect;  
        [SceneObject("./Text_RemainTime")] Text remainTimeText;
        [SceneObject("./Text_RankNumber")] Text rankText;
        [SceneObject("./TierIcon")] StateSelector_V3 tierSelector;
        [SceneObject("./Text_Tier")] Text tierText;
        [SceneObject("./Text_Score")] Text scoreText;

        private string myTierName;
        /// <summary>
        /// Index of the player's own entry in myRankList, used to center the MyRank view; it keeps
        /// its earlier value (0 at first) when the player has no entry.
        /// </summary>
        private int myRankStartIndex;
        private List<RankingArenaScrollData> myRankList;
        /// <summary>
        /// Keyed by rank, so Values come out in ascending rank order and a later page replaces
        /// entries with the same rank instead of adding duplicates.
        /// </summary>
        private SortedDictionary<int, RankingArenaScrollData> top100Ranks;
        private DateTime resetTime;
        private Chore remainTimeChore;
        /// <summary>
        /// Each end-drag cancels the pending load-more coroutine before starting a new one, so at
        /// most one of them waits on the scroll.
        /// </summary>
        private Chore AddTop100ListChore;
        

        /// <summary>
        /// Values match the TabUI indices that OnChangeTab compares against.
        /// </summary>
        public enum Tab
        {
            MyRank = 0,
            Top100 = 1,
            Reward = 2
        }
        
        protected override void Awake()
        {
            base.Awake();

            myRankScrollRect.Init();
            top100ScrollRect.Init();
            top100ScrollRect.onEndDrag = () =>
            {
                AddTop100ListChore?.Cancel();
                AddTop100ListChore = Chore.Execute(AddTop100List);
            };
            rewardScrollRect.Init();
            
            tabUI.onValueChange.AddListener(OnChangeTab);
            tabUI.ResetIndex();
            
            // The panel stays hidden until the Initialize handler turns it on.
            gameObject.SetActive(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            remainTimeChore?.Cancel();
        }
        
        public class Initialize : MessageBase
        {
            public int MyScore;
            public Timestamp EndTime;
            public List<RankingArenaScrollData> MyRankList;
            public List<RankingArenaScrollData> Top100RankList;
        }
        
        [Handler]
        void Handler(Initialize msg)
        {
            gameObject.SetActive(true);
            
            myRankList = msg.MyRankList;
            
            // ToDictionary throws if two entries in Top100RankList share a rank.
            top100Ranks =
                new SortedDictionary<int, RankingArenaScrollData>(msg.Top100RankList.ToDictionary(x => x.Rank, x => x));

            var serverData = GameSystem.FindModule<ServerDataModule>();
            // The player is matched by user name; a null result selects the no-record view below.
            var myTierData = msg.MyRankList.Find(data => data.UserName == serverData.UserName);
            if (myTierData != null)
            {
                myRankStartIndex = msg.MyRankList.FindIndex(data => data.UserName == serverData.UserName);
                myTierName = myTierData.TierName;
                var tierData = CompetitiveArenaDataRepository.Find(myTierData.TierName);
                
                rankText.text = myTierData.Rank.ToString();
                tierText.text = tierData.DisplayName;
                scoreText.text = msg.MyScore.ToString();
                recordGroup.SetActive(true);
                noRecord.SetActive(false);
                
                tierSelector.Set(tierData.Icon);
            }
            else
            {
                recordGroup.SetActive(false);
                noRecord.SetActive(true);
            }
            
            // Converted to UTC because the countdown compares it with DateTime.UtcNow.
            resetTime = msg.EndTime.ToDateTime(Timezone.UTC);
            remainTimeChore = Chore.Execute(RemainTimeChore);
            
            // Opens MyRank when the player has nearby entries, otherwise Reward; a tab whose list
            // is empty is disabled.
            tabUI.SetIndex(msg.MyRankList.Count > 0 ? 0 : 2, true);
            tabUI.SetInteractable(0, msg.MyRankList.Count > 0);
            tabUI.SetInteractable(1, msg.Top100RankList.Count > 0);
        }

        void OnChangeTab(int index)
        {
            myRankScrollRect.SetActive(index == 0);
            top100ScrollRect.SetActive(index == 1);
            rewardScrollRect.SetActive(index == 2);
            
            switch ((Tab)index)
            {
                case Tab.MyRank:
                    // Data is loaded only while the view is empty; later visits just scroll to the
                    // saved position.
                    if (myRankScrollRect.GetData().Count == 0)
                        myRankScrollRect.SetData(myRankList);
                    if (myRankScrollRect.GetData().Count > 0)
                        myRankScrollRect.MoveToItem(myRankStartIndex, MVScrollRect.SnapPosition.Center, 0.5f, true);
                    break;
                case Tab.Top100:
                    if (top100ScrollRect.GetData().Count == 0)
                        top100ScrollRect.SetData(top100Ranks.Values.ToList());
                    if (top100ScrollRect.GetData().Count > 0)
                        top100ScrollRect.MoveToItem(0, MVScrollRect.SnapPosition.Front, 0.5f, true);
                    break;
                case Tab.Reward:
                    if (rewardScrollRect.GetData().Count == 0)
                    {
                        var rewardDatas = new List<RankingArenaRewardData>();
                        foreach (var arenaData in CompetitiveArenaDataRepository.GetAllValues())
                        {
                            // A tier row is marked as the player's when its Name equals
                            // myTierName; while that is unset, no row matches.
                            rewardDatas.Add(new RankingArenaRewardData(arenaData, arenaData.Name == myTierName));
                        }
                        // Rows are shown in the reverse of the repository's order.
                        rewardDatas.Reverse();
                        rewardScrollRect.SetData(rewardDatas);
                    }
                    if (rewardScrollRect.GetData().Count > 0)
                        rewardScrollRect.MoveToItem(0, MVScrollRect.SnapPosition.Front, 0.5f, true);
                    break;
            }
        }
        
        IEnumerator RemainTimeChore()
        {
            while (true)
            {
                // The loop ends once the reset time has passed, so the last text written stays on
                // screen.
                if (resetTime <= DateTime.UtcNow)
                    break;

                var period = resetTime - DateTime.UtcNow;
                // Flooring drops the fractional seconds so that ToString prints none. For example,
                // 1 day 2h 3m 4.7s becomes "1.02:03:04", and the Replace below turns it into
                // "1:02:03:04".
                period = TimeSpan.FromSeconds(Math.Floor(period.TotalSeconds));
                FontManager.CheckDefaultFont(remainTimeText).text = period.ToString().Replace('.', ':');
                yield return WaitFor.Seconds(1f);
            }
        }
        
        IEnumerator AddTop100List()
        {
            var isBottom = false;
            
            // Checks every frame while the list is still moving. Overshoot means the anchored y
            // plus the viewport height exceeds the content height: with content 2000, viewport 600
            // and y 1450, the sum is 2050, which is past the bottom.
            while (top100ScrollRect.velocity != Vector2.zero)
            {
                var pos = top100ScrollRect.content.anchoredPosition;
                if (pos.y + top100ScrollRect.viewport.rect.height > top100ScrollRect.content.sizeDelta.y)
                    isBottom = true;
                
                yield return null;
            }

            if (!isBottom)
                yield break;

            // currentLastRank is the highest rank already held, and lastRank comes from the last
            // scroll item and is sent as the starting point of the request.
            var currentLastRank = top100Ranks.Values.Last().Rank;
            var lastItem = top100ScrollRect.GetItemList().Last() as RankingArenaRankScrollItem;
            var lastRank = lastItem.Rank;
            
            // Nothing more is requested once rank 100 is loaded.
            if (currentLastRank == 100)
                yield break;
            
            var myArena = GameSystem.FindModule<RankingArenaModule>();
            myArena.ReadTopRanking(lastRank, rankResult =>
            {
                var newArenaList = rankResult.result.Select(x =>
                    new RankingArenaScrollData(x, rankResult.userCaches[x.userId])).ToList();

                if (!newArenaList.Any())
                    return;

                // The new entries are merged only when the reply reaches past the current last
                // rank. The list is then rebuilt from the sorted values. Movement is stopped for
                // any non-empty reply.
                if (newArenaList.Last().Rank > currentLastRank)
                {
                    foreach (var arenaData in newArenaList)
                    {
                        top100Ranks.AddOrUpdate(arenaData.Rank, arenaData);
                    }
                    
                    top100ScrollRect.UpdateData(top100Ranks.Values.ToList());
                }
                
                top100ScrollRect.StopMovement();
            });
        }
    }
}
