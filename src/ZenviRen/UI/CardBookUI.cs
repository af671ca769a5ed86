/*
 * Drives the card collection book screen: it switches between team, minion and season tabs, shows
 * owned versus total card counts, and keeps the sort label and red-dot marks current. Awake fills
 * the tab map and wires the sort button and tab listener; it must run before any handler, since
 * every handler and UpdateIndicatorStatus read that map. A tab change dispatches ChangeTab, and
 * the collection data then comes back in UpdateCollections or UpdateMinionCollections. The minion
 * message also stores MinionRewardData, which UpdateMinionRewards later turns into a row of reward
 * items along a gauge.
 */
using ZenviRen.Protocol;
using ZenviRen.ReddotIndicator;
using ZenviRen.UI.Tab;
using ZenviRen.UI;
using ZenviRen.Localization;
using static ZenviRen.Data.DB;
using Melvezo;
using MVTCG.Network;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using ZenviRen.Sound;
using static MVStateModule;

namespace ZenviRen.UI
{
    public class CardBookUI : MVUIPartBehaviour
    {
        [SerializeField] private GameObject gaugeGroup;
        [SerializeField] private GameObject sortingGroup;
        [SceneObject("./SortingGroup/CardNumberText")]
        private Text CardCountText;
        [SceneObject("./SortPopupPos")]
        private Transform sortPopupPos;
        [SceneObject("./SortButton")]
        private Button sortButton;
        [SceneObject("./SortButton/Text")]
        private Text sortButtonText;
        [SceneObject("./TabUI/MenuTab")]
        private TabUI tabUI;
        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;
        [SceneObject("./CardPointUI")]
        private CardPointUI cardPointUI;

        [Injection] private ServerDataModule serverData;

        /// <summary>
        /// The sort type from the latest update message, passed to the sort popup so it opens on
        /// the current choice.
        /// </summary>
        private SortType sortType;
        /// <summary>
        /// Rebuilt on every UpdateMinionRewards call from all children of gaugeGroup, inactive ones
        /// included, so the item count is fixed by the scene.
        /// </summary>
        private List<CollectionRewardItem> rewardList = null;
        /// <summary>
        /// Null until the first UpdateMinionCollections; while null, UpdateMinionRewards does
        /// nothing.
        /// </summary>
        private MinionRewardData minionRewardData = null;
        private readonly int TOTAL_GAUGE_WIDTH;
        /// <summary>
        /// Maps each collection type to its tab position; OnChangeTab's cases 0, 1 and 2 must stay
        /// in step with these entries.
        /// </summary>
        private readonly Dictionary<CollectionType, int> tabIndex = new Dictionary<CollectionType, int>();

        private bool isTabInited = false;

        protected override void Awake()
        {
            base.Awake();
            tabIndex.Add(CollectionType.SeasonCard, 2);
            scrollRect.Init();
            var feature = FeatureMatrix.Get("CardPoint");
            cardPointUI.SetActive(feature == FeatureOption.Enable);
            tabIndex.Add(CollectionType.TeamCard, 0);
            tabIndex.Add(CollectionType.Minion, 1);
            sortButton.onClick.AddListener(() =>
            {
                Sound.SoundModule.PlayUISound(Sound.UISound.Click, sortButton.gameObject);
                var show = new CardBookSortPopup.Show();
                show.SortType = sortType;
                show.Button = sortPopupPos;
                show.Dispatch();
            });
            tabUI.onValueChange.AddListener(index =>
            {
                OnChangeTab(index);

                // Only the first tab change adds a "Tab" history entry. Its action replays the
                // index captured at that moment, so later tab changes do not update it.
                if (!isTabInited)
                {
                    AddHistory history = new AddHistory();
                    history.Name = "Tab";
                    history.Action = () =>
                    {
                        ChangeTabUI changeTabUI = new ChangeTabUI();
                        changeTabUI.Index = index;

                        changeTabUI.Dispatch();
                    };
                    history.Dispatch();

                    isTabInited = true;
                }
            });
        }

        [Handler]
        private void Handler(Initialize msg)
        {
            // A fresh screen always opens on the team card tab.
            tabUI.SetIndex(tabIndex[CollectionType.TeamCard], true);

            UpdateIndicatorStatus(msg.HasNotReceivedTeamReward, msg.HasNotReceivedMinionReward, msg.HasNotReceivedSeasonReward);
        }

        [Handler]
        private void Handler(UpdateCollections msg)
        {
            // Adds up all cards and owned cards across every list entry; for example, entries with
            // 10 and 30 cards, of which 4 and 8 are owned, show "12/40".
            int totalCardCount = 0;
            foreach (var item in msg.DataList)
                totalCardCount += item.CardDataList.Count;
            int currentHaveCardCount = 0;
            foreach (var item in msg.DataList)
                currentHaveCardCount += item.HaveCardNameList.Count;

            CardCountText.CheckDefaultFont().text = string.Format("{0}/{1}", currentHaveCardCount, totalCardCount);

            scrollRect.SetData(msg.DataList);

            sortType = msg.SortType;
            sortButtonText.CheckDefaultFont().text = CardListHelper.GetSortText(sortType);

            UpdateIndicatorStatus(msg.HasNotReceivedTeamReward, msg.HasNotReceivedMinionReward, msg.HasNotReceivedSeasonReward);
        }

        [Handler]
        private void Handler(UpdateMinionCollections msg)
        {
            int maxCardCount = 0;

            // Stored before UpdateMinionRewards runs at the end, because that method reads only
            // this field and not the message.
            minionRewardData = msg.MinionRewardData;

            scrollRect.SetData(msg.DataList);

            foreach (var item in msg.DataList)
                maxCardCount += item.CardDataList.Count;

            int currentHaveCardCount = 0;
            sortType = msg.SortType;
            foreach (var item in msg.DataList)
                currentHaveCardCount += item.HaveCardNameList.Count;

            CardCountText.CheckDefaultFont().text = string.Format("{0}/{1}", currentHaveCardCount, maxCardCount);
            sortButtonText.CheckDefaultFont().text = CardListHelper.GetSortText(sortType);

            UpdateIndicatorStatus(msg.HasNotReceivedTeamReward, msg.HasNotReceivedMinionReward, msg.HasNotReceivedSeasonReward);

            UpdateMinionRewards();
        }

        [Handler]
        private void OnHandler(CollectionsScrollItem.UpdateScrollItem msg)
        {
            // Rebuilds the gauge from the stored minion data only when the minion scroll item
            // reports a change.
            if (msg.Name == "Minion")
                UpdateMinionRewards();
        }

        [Handler]
        private void OnHandler(ChangeTabUI msg)
        {
            tabUI.SetIndex(msg.Index, false);

            // Runs the tab logic directly as well as moving the tab bar to the new index.
            OnChangeTab(msg.Index);
        }

        private void OnChangeTab(int index)
        {
            // The sort group shows only on the season tab, and every case hides the gauge. The
            // minion gauge is shown again only by UpdateMinionRewards. An index outside 0–2
            // changes nothing.
            switch (index)
            {
                case 0:
                    sortingGroup.SetActive(false);
                    gaugeGroup.SetActive(false);

                    var msgTeam = new ChangeTab();
                    msgTeam.Type = CollectionType.TeamCard;
                    msgTeam.Dispatch();
                    break;
                case 1:
                    sortingGroup.SetActive(false);
                    gaugeGroup.SetActive(false);

                    var msgMinion = new ChangeTab();
                    msgMinion.Type = CollectionType.Minion;
                    msgMinion.Dispatch();
                    break;
                case 2:
                    sortingGroup.SetActive(true);
                    gaugeGroup.SetActive(false);

                    var msgSeason = new ChangeTab();
                    msgSeason.Type = CollectionType.SeasonCard;
                    msgSeason.Dispatch();
                    break;
            }
        }

        private void UpdateIndicatorStatus(bool team, bool minion, bool season)
        {
            var teamToggle = tabUI.GetToggleByIndex(this.tabIndex[CollectionType.TeamCard]);
            var minionToggle = tabUI.GetToggleByIndex(this.tabIndex[CollectionType.Minion]);
            var seasonToggle = tabUI.GetToggleByIndex(this.tabIndex[CollectionType.SeasonCard]);
            // A tab shows its red dot only when a reward is still unclaimed and that tab is not
            // the one selected.
            string teamStatus = team && !teamToggle.isOn ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF;
            string minionStatus = minion && !minionToggle.isOn ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF;
            string seasonStatus = season && !seasonToggle.isOn ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF;

            teamToggle.GetComponent<StatusSelector>().Set(teamStatus);
            minionToggle.GetComponent<StatusSelector>().Set(minionStatus);
            seasonToggle.GetComponent<StatusSelector>().Set(seasonStatus);
        }

        private void UpdateMinionRewards()
        {
            if (minionRewardData == null)
                return;

            sortingGroup.SetActive(false);
            gaugeGroup.SetActive(true);
            rewardList = new List<CollectionRewardItem>(gaugeGroup.GetComponentsInChildren<CollectionRewardItem>(true));

            // Splits the max card count into repeat rewards every period cards, followed by one
            // complete reward at the max. With no period, the max itself is the step, so only the
            // complete reward remains.
            int maxCardCount = minionRewardData.Rewards.max;

            var repeatRewardDataCount = minionRewardData.Rewards.period ?? minionRewardData.Rewards.max;
            // For example, max 25 with period 10 gives 2 repeat items (10, 20) and a complete item
            // at 25. Max 30 with period 10 gives 3, and the even division below cuts that to 2,
            // because the third step would land on the complete item.
            int completeRewardCount = maxCardCount / repeatRewardDataCount;
            int currentHaveCardCount = minionRewardData.HaveCardNameList.Count;

            // Keeps the complete item's index inside rewardList. With 3 items, max 35 and period
            // 10, the count of 3 plus a remainder becomes 2, giving repeats at 10 and 20 and the
            // complete item at 35.
            if (completeRewardCount > rewardList.Count || (completeRewardCount == rewardList.Count && maxCardCount % repeatRewardDataCount != 0))
                completeRewardCount = rewardList.Count - 1;

            if (maxCardCount % repeatRewardDataCount == 0)
                completeRewardCount--;

            foreach (var item in rewardList)
                item.SetActive(false);

            var row = serverData.User.ProgressRewardRow.ReadByKey(minionRewardData.Name);
            bool isCurrent = false;
            // Marks only the first reached, unreceived step as Current. With no progress row, only
            // the first step can be Current.
            for (int repeatCount = 0; repeatCount < completeRewardCount; repeatCount++)
            {
                var lastReward = ((repeatCount + 1) * repeatRewardDataCount);
                // The cards counted toward this step; for example, 14 owned cards give step 0 the
                // value 14 (progress 1.4) and step 1 the value 4 (progress 0.4).
                var currenetCard = Mathf.Max(currentHaveCardCount - repeatCount * repeatRewardDataCount, 0);
                var progress = (float)currenetCard / (float)repeatRewardDataCount;
                var rewardState = CollectionRewardItem.RewardState.Locked;
                if (row != null)
                {
                    // A step counts as received when its threshold is below lastReward + period;
                    // with lastReward 10 and period 10, step 10 is received and step 20 is not.
                    var receivedReward = row.lastReward + repeatRewardDataCount;
                    if (lastReward < receivedReward)
                        rewardState = CollectionRewardItem.RewardState.Received;
                    else if (progress >= 1.0f && !isCurrent)
                    {
                        rewardState = CollectionRewardItem.RewardState.Current;
                        isCurrent = true;
                    }
                }
                else if (repeatCount == 0 && progress >= 1.0f && !isCurrent)
                {
                    rewardState = CollectionRewardItem.RewardState.Current;
                    isCurrent = true;
                }

                rewardList[repeatCount].SetActive(true);
                // Repeat and complete rewards are looked up under the collection name with a
                // "_Repeat" or "_Complete" suffix.
                var rewardData = RewardDataRepository.GetRewardData(minionRewardData.Name + "_Repeat");
                rewardList[repeatCount].SetData(minionRewardData.Name, rewardData, lastReward, progress, rewardState, minionRewardData.RewardImage);
            }

            var completeCard = Mathf.Max(currentHaveCardCount - completeRewardCount * repeatRewardDataCount, 0);
            // Progress for the final stretch only; with max 25, 2 repeats of 10 and 23 owned
            // cards, this is 3 / 5 = 0.6.
            var completeProgress = completeCard / ((float)maxCardCount - (float)(completeRewardCount * repeatRewardDataCount));
            var completeState = CollectionRewardItem.RewardState.Locked;
            var collectionModule = GameSystem.FindModule<CollectionModule>();
            if (row != null)
            {
                // The complete reward shows as received only when the row has reached the max and
                // CollectionModule reports nothing left to acquire.
                bool isLastRewardReceived = row.lastReward >= maxCardCount;
                if (isLastRewardReceived && !collectionModule.IsAcquirable(row, minionRewardData.Rewards, currentHaveCardCount))
                    completeState = CollectionRewardItem.RewardState.Received;
                else if (completeProgress >= 1.0f && !isCurrent)
                    completeState = CollectionRewardItem.RewardState.Current;
            }
            else if (completeProgress >= 1.0f && !isCurrent)
                completeState = CollectionRewardItem.RewardState.Current;

            // The complete item sits right after the repeat items, at index completeRewardCount.
            rewardList[completeRewardCount].SetActive(true);
            var completeData = RewardDataRepository.GetRewardData(minionRewardData.Name + "_Complete");
            rewardList[completeRewardCount].SetData(minionRewardData.Name, completeData, maxCardCount, completeProgress, completeState, minionRewardData.RewardImage);

            // Splits the total gauge width evenly over the completeRewardCount + 1 shown items and
            // adds 5 to each, but applies that width to every item, hidden ones too.
            var gaugeWidth = (float)TOTAL_GAUGE_WIDTH / (float)(completeRewardCount + 1) + 5f;
            for (int i = 0; i < rewardList.Count; i++)
                rewardList[i].SetGaugeMaxWidth(gaugeWidth);
        }

        /// <summary>
        /// Sent when the screen opens; selects the team tab and sets the first red-dot state.
        /// </summary>
        public class Initialize : MessageBase
        {
            public bool HasNotReceivedTeamReward;
            public bool HasNotReceivedMinionReward;
            public bool HasNotReceivedSeasonReward;
        }

        /// <summary>
        /// Dispatched on every tab switch to request data for that collection type.
        /// </summary>
        public class ChangeTab : MessageBase
        {
            public CollectionType Type;
        }

        /// <summary>
        /// Private replay message used by the tab history entry to move back to a recorded tab.
        /// </summary>
        private class ChangeTabUI : MessageBase
        {
            public int Index;
        }

        /// <summary>
        /// Data for the team and season tabs; it carries no reward gauge data.
        /// </summary>
        public class UpdateCollections : MessageBase
        {
            public SortType SortType;
            public List<CollectionsScrollData> DataList;
            public bool HasNotReceivedTeamReward;
            public bool HasNotReceivedMinionReward;
            public bool HasNotReceivedSeasonReward;
        }

        public class UpdateMinionCollections : MessageBase
        {
            public SortType SortType;
            public List<CollectionsScrollData> DataList;
            public bool HasNotReceivedTeamReward;
            public bool HasNotReceivedMinionReward;
            public bool HasNotReceivedSeasonReward;
            public MinionRewardData MinionRewardData;
        }

        /// <summary>
        /// Reward progress for one minion collection; Rewards supplies max and an optional period.
        /// </summary>
        public class MinionRewardData
        {
            public string Name;
            public ProgressRewardData Rewards;
            public List<string> HaveCardNameList;
            public string RewardImage;
        }
    }
}
