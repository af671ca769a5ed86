/*
 * Fills one scroll row of an arena tier-up reward list. It sets the row's state from whether the
 * tier is current, then the arena title and number, then the reward slots. The slots are the
 * RewardSlot_V2 children collected in Awake. They are filled in child order from the tier's
 * promote reward, and any slot left over is hidden. A plus icon appears only when there are at
 * least two rewards.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.UI.StateSelector;
using Melvezo;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 414

namespace ZenviRen.UI.Rank
{
    using static ZenviRen.Data.DB;
    using System.Linq;

    public class ArenaTierUpRewardItem : ScrollItem
    {
        [SceneObject("./")]
        private StateSelector_V3 selector;
    
        [SceneObject("./Text_Arena")]
        private Text arenaNameText;
        [SceneObject("./Text_ArenaNumber")]
        private Text arenaNumberText;
        [SceneObject("./PlusIcon")]
        private Transform plusIcon;
        
        private List<RewardSlot_V2> rewardSlotList;
        
        protected override void Awake()
        {
            base.Awake();
        
            // Slot order follows GetComponentsInChildren order, which decides which reward lands
            // in which slot.
            rewardSlotList = new List<RewardSlot_V2>(GetComponentsInChildren<RewardSlot_V2>());
        }
        

        public override void SetData(IScrollItemData scrollData)
        {
            // The 'as' cast gives null for any other item type, and the next line would then
            // throw.
            var data = scrollData as ArenaTierUpRewardData;
            
            if (data.IsCurrent == true)
            {
                selector.Set("Current");
            }
            else
            {
                selector.Set("Locked");
            }
            
            // The last tier in the repository is labelled as the ranking arena with no number.
            // Other tiers show a 1-based number, so Index 0 shows "1".
            if (PVPTierDataRepository.Last().Index == data.TierData.Index)
            {
                TextTranslatorEx.SetTextTranslator(arenaNameText, "Text/UIHistory/UIHistoryData/Name/RankingArena");
                arenaNumberText.text = string.Empty;
            }
            else
            {
                TextTranslatorEx.SetTextTranslator(arenaNameText, "Text/DuelTypeName/RankingPVP");
                arenaNumberText.text = (data.TierData.Index + 1).ToString();
            }

            var rewardName = data.TierData.PromoteRewardName;

            // A tier with no promote reward name gets an empty RewardData, so no repository lookup
            // is made with an empty name.
            RewardData reward = rewardName.IsNullOrEmpty()
                ? new RewardData()
                : RewardDataRepository.GetRewardData(rewardName);

            List<ProductData> rewardList = reward.ToList();
            
            for (int i = 0; i < rewardSlotList.Count; i++)
            {
                var rewardSlot = rewardSlotList[i];
            
                // Rewards beyond the number of child slots are not shown. Slots beyond the reward
                // count are deactivated so that reused rows do not keep stale rewards.
                if (i < rewardList.Count)
                {
                    rewardSlot.SetActive(true);
                    rewardSlot.SetData(rewardList[i]);
                }
                else
                {
                    rewardSlot.SetActive(false);
                }
            }

            if (rewardList.Count > 1)
            {
                plusIcon.SetActive(true);
                // Sibling index is rewardList.Count - 1, for example 1 for two rewards, which
                // places the icon among the slot siblings by reward count.
                plusIcon.SetSiblingIndex(rewardList.Count - 1);
            }
            else
            {
                plusIcon.SetActive(false);
            }
        }

    }
}
