/*
 * Fills in and opens the arena season reward popup. Init writes the player's name, rank, tier and
 * score, then sizes the reward frame from the reward count. It spawns one reward slot per mail
 * reward and calls Open last. The confirm button, wired once in Awake, closes the popup and
 * dispatches RefreshUnlock.
 */
using System;
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using EvtaRel;
using IxmeZa;
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using ZenviRen.UI.StateSelector;
using static ZenviRen.UI.Battle.BattleModule;

namespace ZenviRen.UI.Modal
{
	using static ZenviRen.Data.DB;
	public class RankingArenaRewardsPopup : BasePopup
	{
		[SerializeField] private TextTranslator scoreText;
		[SerializeField] private TextTranslator titleText;
		public class PopupData
		{
			public int Season;
			public string UserName;
			public string Leader;
			public string Tier;
			public int Rank;
			public int Score;
		}

		[SceneObject("./Frame/CharacterMask/CARD_Leader")]
		private CardViewLeaderLayout leaderLayout;
		[SceneObject("./Frame/InfoGroup/Text_Rank")]
		private Text rankText;
		[SceneObject("./TierIcon_SmallNew_V3")]
		private StateSelector_V3 tierSelector;
		[SceneObject("./Text_TierName")]
		private Text tierNameText;
		[SceneObject("./Frame/InfoGroup/Text_CharacterName")]
		private Text userNameText;
		[SceneObject("./Frame/InfoGroup/Text_ResetScoreTitle")]
		private Text resetScoreTitleText;
		[SceneObject("./Frame/InfoGroup/Text_ResetScore")]
		private Text resetScoreText;
		[SceneObject("./WindowFrame_Rewards")]
		private RectTransform rewardsFrame;
		[SceneObject("./ScrollRect")]
		private ScrollRect scrollRect;
		[SceneObject("./Frame/Button_GetRewardsItem")]
		private Button confirmButton;
		[SerializeField]
		[TitleGroup("Frame Size")]
		private Vector2 small;
		[SerializeField]
		[TitleGroup("Frame Size")]
		private Vector2 medium;
		[SerializeField]
		[TitleGroup("Frame Size")]
		private Vector2 large;
		protected override void Awake()
		{
			base.Awake();
			confirmButton.onClick.AddListener(OnConfirm);
		}
		public void Init(PopupData data, List<MailRewardData> rewards)
		{
			// The title shows the previous season number, so Season 5 displays 4. The next-season
			// score title below uses Season unchanged.
			titleText.SetStringFormatArgs(data.Season - 1);
			titleText.ApplyTranslate();

			FontManager.CheckDefaultFont(userNameText).text = data.UserName;
			FontManager.CheckDefaultFont(rankText).text = data.Rank.ToString();

			// The tier data supplies the icon and display name, and also the score the player is
			// reset to next season.
			var tierData = CompetitiveArenaDataRepository.Find(data.Tier);
			tierSelector.Set(tierData.Icon);
			tierNameText.text = tierData.DisplayName;

			scoreText.SetStringFormatArgs(data.Score);
			scoreText.ApplyTranslate();
			resetScoreTitleText.SetTextTranslator("Text/ArenaRewardsUI/NextSeasonScore", data.Season);
			resetScoreText.SetTextTranslator("Text/RankerListItem/Score", tierData.SeasonResetScore);

			leaderLayout.Set(CardDataRepository.GetCardData(data.Leader), 1, 0);

			// There are three size buckets: up to 4 rewards is small, 5 to 8 is medium, and 9 or
			// more is large. For example, 6 rewards gives the medium frame with scrolling off. An
			// empty list also gets the small frame. Only the large frame turns scrolling on.
			if (rewards.Count <= 4)
			{
				rewardsFrame.sizeDelta = small;
				scrollRect.enabled = false;
			}
			else if (rewards.Count <= 8)
			{
				rewardsFrame.sizeDelta = medium;
				scrollRect.enabled = false;
			}
			else
			{
				rewardsFrame.sizeDelta = large;
				scrollRect.enabled = true;
			}

			foreach (var reward in rewards)
			{
				// Slots are added under the scroll content without clearing it first, so each Init
				// call adds to whatever slots are already there.
				var slot = UnityEngine.Object.Instantiate(BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2), scrollRect.content);
				ProductType productType;
				// A product name that matches a MoneyType value is treated as money whatever its
				// ProductType string says. Otherwise the ProductType string is parsed.
				if (EnumImpl<MoneyType>.HasValue(reward.ProductName))
				{
					productType = ProductType.Money;
				}
				else
				{
					productType = EnumEx.Parse<ProductType>(reward.ProductType);
				}
					
				ProductData productData = new ProductData(productType, reward.ProductName, reward.Count);
				slot.SetData(productData);
			}

			// Open runs last, so the popup appears with all its content already filled in.
			Open();
		}
		/// <summary>
		/// Close runs before the unlock refresh is dispatched.
		/// </summary>
		private void OnConfirm()
		{
			Close();
			new RefreshUnlock().Dispatch();
		}
	}
}
