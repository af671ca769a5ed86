/*
 * Fills one tier row with its name and icon, a description derived from the icon name, the minimum
 * score, and as many reward slots as the RewardGroup children allow. Each row starts
 * un-highlighted, and ChangeToMyTier switches it to the highlighted state afterwards.
 */
using System.Collections.Generic;

using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.UI.StateSelector;

using UnityEngine;
using UnityEngine.UI;

using Melvezo;

namespace ZenviRen.UI.ArenaPreparation
{
    using static ZenviRen.Data.DB;
    public class RatingRangeListItem : ScrollItem
    {
        [SceneObject("./")]
        StateSelector_V3 myTierSelector;
        [SceneObject("./TierIconGroup")]
        StateSelector_V3 tierIconSelector;
        [SceneObject("./Text_Tier")]
        Text tierNameText;
        [SceneObject("./Text_Description")]
        Text description;
        [SceneObject("./Text_Score")]
        Text score;
        [SceneObject("./RewardGroup")]
        Transform rewardGroup;

        public override void SetData(IScrollItemData scrollData)
        {
            AdvancedArenaTierData tierData = scrollData as AdvancedArenaTierData;

            // Reset to the off state first, so the highlight appears only after ChangeToMyTier is
            // called.
            myTierSelector.Set("MyRankListItemOff");
            tierNameText.CheckDefaultFont().text = tierData.DisplayName;
            tierIconSelector.Set(tierData.Icon);

            // Icons containing Top show a rank taken from the rest of the icon name; for example,
            // Top5 becomes 5 in the Rank text.
            if(tierData.Icon.Contains("Top"))
            {
                description.SetTextTranslator("Text/RatingRangeListItem/Rank", tierData.Icon.Replace("Top", string.Empty).ToInt(10));
                description.SetActive(true);
            }
            else if(tierData.Icon.Contains("Platinum"))
            {
                // The suffix after Platinum picks the top-percent figure: 1 gives 4, 2 gives 7,
                // and 3 or any other value gives 10. For example, Platinum2 shows 7.
                int platinumLevel = tierData.Icon.Replace("Platinum", string.Empty).ToInt(3);
                int rank = 10;
                switch (platinumLevel)
                {
                    case 1:
                        rank = 4;
                        break;
                    case 2:
                        rank = 7;
                        break;
                    case 3:
                        rank = 10;
                        break;
                }

                description.SetTextTranslator("Text/RatingRangeListItem/TopPercent", rank);
                description.SetActive(true);
            }
            else
            {
                description.SetActive(false);
            }

            score.SetTextTranslator("Text/RatingRangeListItem/ScoreUpper", tierData.ScoreMinRange);
            // The score line is hidden for tiers whose minimum score is zero or below.
            score.SetActive(tierData.ScoreMinRange > 0);
            
            RewardData rewardData = RewardDataRepository.GetRewardData(tierData.SeasonRewardName);
            // A missing reward entry is treated as an empty list, which hides every slot.
            List<ProductData> dataList = rewardData == null ? new List<ProductData>() : rewardData.ToList();
            // Slots are pre-placed children. The first dataList.Count slots are shown with icon
            // and count and the rest are hidden, so rewards beyond the slot count are not shown.
            for (int i = 0; i < rewardGroup.childCount; ++i)
            {
                Transform child = rewardGroup.GetChild(i);
                if(i < dataList.Count)
                {
                    child.SetActive(true);
                    child.FindChildByName<RewardIcon>("RewardIcon").SetData(dataList[i]);
                    child.FindChildByName<Text>("Text").text = dataList[i].Count.ToString();
                }
                else
                {
                    child.SetActive(false);
                }
            }
        }

        public void ChangeToMyTier()
        {
            myTierSelector.Set("MyRankListItemOn");
        }
    }
}
