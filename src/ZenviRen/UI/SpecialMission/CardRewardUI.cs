/*
 * Fills a special-mission card collection panel from an Initailize message. Collection cards are
 * drawn into the card views in order and grayed out when they are missing from the owned list,
 * while empty slot markers fill the remaining positions. Each gauge except the last tracks one
 * repeat reward of period cards (max when period is null), and the last tracks the remainder up to
 * max. At most one gauge per message is marked Current. The text shows the owned count over the
 * collection size.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using EvtaRel.Data;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.SpecialMission
{
    public class CardRewardUI : MVUIPartBehaviour
    {
        public class Initailize : MessageBase
        {
            public string Key { get; set; }
            public int ChapterIndex { get; set; }
            public List<string> CollectionCardNameList { get; set; }
            public List<string> HaveCardNameList { get; set; }
            public ProgressRewardData Rewards { get; set; }
            public ProgressRewardRow CollectionRow { get; set; }
            public string RewardImage { get; set; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Awake()
        {
            base.Awake();
            // Card view i pairs with slot child i of SlotList in OnHandler, so SlotList needs at
            // least as many children as there are card views.
            cardViewList = new List<CardView>(cardListRoot.GetComponentsInChildren<CardView>());
            cardCollectionGaugeList = new List<SpecialMissionCollectionGauge>(GetComponentsInChildren<SpecialMissionCollectionGauge>());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        void OnHandler(Initailize msg)
        {
            var curCardCount = msg.HaveCardNameList.Count;
            FontManager.CheckDefaultFont(gaugeText).text = string.Format("{0}/{1}", curCardCount, msg.CollectionCardNameList.Count);
            
            for (int i = 0; i < cardViewList.Count; ++i)
            {
                if (i < msg.CollectionCardNameList.Count)
                {
                    var cardData = CardDataRepository.GetCardData(msg.CollectionCardNameList[i]);
                    cardViewList[i].SetActive(true);
                    cardViewList[i].Set(cardData, 1);
                    // A card whose name is not in the owned names is shown grayscale; matching is
                    // by the card data's name.
                    cardViewList[i].IsGrayscale = !msg.HaveCardNameList.Exists(x => x == cardData.name);
                    slotListRoot.GetChild(i).SetActive(false);
                }
                else
                {
                    cardViewList[i].SetActive(false);
                    slotListRoot.GetChild(i).SetActive(true);
                }
            }
            
            var rewardStatus = SpecialMissionCollectionGauge.RewardState.Locked;
            var currentCollectedCardCount = 0;
            bool isSetState = false;
            for (int i = 0; i < cardCollectionGaugeList.Count; ++i)
            {
                float value;
                SpecialMissionCollectionGauge.RewardState rewardState = SpecialMissionCollectionGauge.RewardState.Locked;
                // Example with period 5, max 20 and four gauges: owning 12 cards gives the repeat
                // gauges 12/5, 7/5 and 2/5 (values are not capped at 1), and the last gauge gets
                // max(12-15,0)/(20-15) = 0.
                if (i < cardCollectionGaugeList.Count - 1)
                {
                    var nextRewardCardCount = (msg.Rewards.period ?? msg.Rewards.max);
                    currentCollectedCardCount= (i + 1) *nextRewardCardCount;
                    var currentRewardCardCount = Mathf.Max(curCardCount - i * nextRewardCardCount, 0);
                    value = (float)currentRewardCardCount / nextRewardCardCount;

                    if (msg.CollectionRow != null)
                    {
                        var completeRewardCardCount = msg.CollectionRow.lastReward + nextRewardCardCount;
                        // The check reduces to i * period < lastReward: with lastReward 5 and
                        // period 5, gauge 0 is Received, and gauge 1 becomes Current if it is full
                        // and no earlier gauge took Current.
                        if (currentCollectedCardCount < completeRewardCardCount)
                            rewardState = SpecialMissionCollectionGauge.RewardState.Received;
                        else if (currentCollectedCardCount >= completeRewardCardCount && value >= 1.0f && !isSetState)
                        {
                            rewardState = SpecialMissionCollectionGauge.RewardState.Current;
                            isSetState = true;
                        }
                    }
                    else if (i == 0 && value >= 1.0f && !isSetState)
                    {
                        // Without a collection row, only the first gauge can become Current.
                        rewardState = SpecialMissionCollectionGauge.RewardState.Current;
                        isSetState = true;
                    }
                    
                    // Every repeat gauge uses the same Key_Repeat reward entry; only the last
                    // gauge uses Key_Complete.
                    var rewardData = RewardDataRepository.GetRewardData(msg.Key+"_Repeat");
                    cardCollectionGaugeList[i].SetData(msg.Key, msg.ChapterIndex, value, rewardData, rewardState, msg.RewardImage);
                }
                else
                {
                    var lastRepeatPeriod = msg.Rewards.period ?? msg.Rewards.max;
                    var lastRepeatCount = (cardCollectionGaugeList.Count - 1) * lastRepeatPeriod; 
                    var lastCollectedCardCount = Mathf.Max(curCardCount - lastRepeatCount, 0);
                    value = lastCollectedCardCount / (msg.Rewards.max - (float)((cardCollectionGaugeList.Count - 1) * lastRepeatPeriod));
                    // rewardStatus is declared outside the loop, so it is reset here before the
                    // last gauge's checks.
                    rewardStatus = SpecialMissionCollectionGauge.RewardState.Locked;
                    if (msg.CollectionRow != null)
                    {
                        var isClear = msg.CollectionRow.lastReward >= msg.Rewards.max;
                        var module = GameSystem.FindModule<CollectionModule>();
                        // The last gauge is Received only when the recorded last reward has
                        // reached max and the collection module reports nothing acquirable for the
                        // current count; otherwise it becomes Current once all max cards are
                        // owned.
                        if (isClear && !module.IsAcquirable(msg.CollectionRow, msg.Rewards, curCardCount))
                        {
                            rewardStatus = SpecialMissionCollectionGauge.RewardState.Received;
                        }
                        else if (curCardCount >= msg.Rewards.max && value >= 1.0f && !isSetState)
                        {
                            rewardStatus = SpecialMissionCollectionGauge.RewardState.Current;
                            isSetState = true;
                        }
                    }
                    var lastRewardData = RewardDataRepository.GetRewardData(msg.Key+"_Complete");
                    cardCollectionGaugeList[i].SetData(msg.Key, msg.ChapterIndex, value, lastRewardData, rewardStatus, msg.RewardImage);
                }
            }
        }

        [SceneObject("./Text_NumberOfCards")] 
        Text gaugeText;
        [SceneObject("./SlotList")]
        Transform slotListRoot;
        [SceneObject("./CardList")]
        Transform cardListRoot;

        List<CardView> cardViewList;
        List<SpecialMissionCollectionGauge> cardCollectionGaugeList;
    }
}
