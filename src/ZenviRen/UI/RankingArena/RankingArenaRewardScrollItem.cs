/*
 * Fills one row of a ranking-arena reward list from a RankingArenaRewardData. The row is
 * highlighted when it is the player's tier. It shows the tier icon and name, an optional rank line
 * and a minimum-score line. Each reward of the tier's season reward set goes into one existing
 * child slot of RewardGroup.
 */
using ZenviRen.Data;

namespace ZenviRen.UI.RankingArena
{
	using System;
    using static ZenviRen.Data.DB;
    using Melvezo;
    using Localization;
    using UI.StateSelector;
    using UnityEngine;
	using UnityEngine.UI;

	public class RankingArenaRewardScrollItem : ScrollItem
	{	
		[SceneObject("./")] private StateSelector_V3 selector;
		[SceneObject("./TierIcon")] private StateSelector_V3 tierSelector;	
		[SceneObject("./Text_Tier")] private Text tierNameText;	
		[SceneObject("./Text_Description")] private Text description;
		[SceneObject("./Text_Score")] private Text score;
		[SceneObject("./RewardGroup")] private Transform rewardGroup;

		public override void SetData(IScrollItemData scrollData)
		{
            // The as-cast gives null for any other data type, and the next line would then throw.
            var rewardData = scrollData as RankingArenaRewardData;
            var arenaData = rewardData.CompetitiveArenaData;
            selector.Set(rewardData.IsMyTier ? "MyRankListItemOn" : "MyRankListItemOff");
            tierSelector.Set(arenaData.Icon);
            FontManager.CheckDefaultFont(tierNameText).text = arenaData.DisplayName;

            //*** 10000 등 일 때
            if (arenaData.Icon.Contains("Top"))
            {
                // The "Top" prefix is stripped and the remaining digits become the rank, so
                // "Top100" passes 100.
                description.SetTextTranslator("Text/RatingRangeListItem/Rank", arenaData.Icon.Replace("Top", string.Empty).ToInt());
                description.SetActive(true);
            }
            else
            {
                description.SetActive(false);
            }

            score.SetTextTranslator("Text/RatingRangeListItem/ScoreUpper", arenaData.RangeMin);
            // A RangeMin of 0 or below hides the score line.
            score.SetActive(arenaData.RangeMin > 0);          
        
            // 보상
            var rewardDataList = RewardDataRepository.GetRewardData(arenaData.SeasonRewardName)?.ToList() ?? new System.Collections.Generic.List<ZenviRen.ProductData>();
            // The loop runs over the slots, not the rewards: with 3 slots and 2 rewards the third
            // slot is hidden, and rewards beyond the slot count are never shown.
            for (var i = 0; i < rewardGroup.childCount; i++)
            {
                var rewardItem = rewardGroup.GetChild(i);

                if (rewardDataList.Count <= i)
                {
                    rewardItem.SetActive(false);
                    continue;
                }

                rewardItem.SetActive(true);

                rewardItem.FindChildByName<RewardIcon>("RewardIcon").SetData(rewardDataList[i]);

                rewardItem.FindChildByName<Text>("Text").text = rewardDataList[i].Count.ToString();
            }
        }
    }
}
