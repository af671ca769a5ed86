/*
 * Fills one row of an event-stage scroll list from an EventStageScrollData: leader card,
 * translated title and comment, stage number, remaining plays, a visual state and a new-mark on
 * the start button. Awake caches one reward slot per child of the reward group, and each SetData
 * call refreshes every field and then the slots through SetRewardList. Clicking start dispatches
 * SelectEventStage with the stored stage ID and hands the same action to the state history under
 * "Popup2".
 */
using ZenviRen.Data;

namespace ZenviRen.UI
{
	using static ZenviRen.Data.DB;
	using ZenviRen.Localization;
	using ZenviRen.ReddotIndicator;
	using ZenviRen.Sound;
	using ZenviRen.UI.StateSelector;
	using DG.Tweening;
	using Melvezo;
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	public class EventStageScrollItem : ScrollItem
	{
		/// <summary>
		/// Cached pieces of one reward slot, so SetRewardList does not search the hierarchy on
		/// every refresh.
		/// </summary>
		public class RewardItem
		{
			public GameObject Root;
			public RewardIcon RewardIcon;
			public Text CountText;
		}

		/// <summary>
		/// Dispatched when the start button is pressed, carrying the ID of the stage last passed to
		/// SetData.
		/// </summary>
		public class SelectEventStage : MessageBase
		{
			public int StageDataID;
		}

		[SceneObject("./")]
		private StateSelector_V3 selector;
		[SceneObject("./CARD_Leader")]
		private CardView cardView;
		[SceneObject("./Text_Title")]
		private Text titleText;
		[SceneObject("./Text_Comment")]
		private Text commentText;

		[SceneObject("./StageNumberText")]
		private Text stageNumberText;
		[SceneObject("./RewardsItemGroup")]
		private Transform rewardGroup;
		[SceneObject("./Text_PlayableCount")]
		private Text playableCountText;

		[SceneObject("./StartButton")]
		private Button startButton;
		[SceneObject("./StartButton")]
		private StatusSelector startButtonSelector;

		/// <summary>
		/// Set by SetData and read by SetRewardList and OnClickStartButton.
		/// </summary>
		private EventModeStageData stageData;
		private List<RewardItem> rewardItemList;

		protected override void Awake()
		{
			base.Awake();

			this.startButton.onClick.AddListener(this.OnClickStartButton);

			this.rewardItemList = new List<RewardItem>();

			// One RewardItem per child of the reward group, in child order, so this child count
			// caps how many rewards a row can show; each child needs a RewardIcon below it and a
			// child named "Text" with a Text component.
			for (int i = 0; i < this.rewardGroup.childCount; i++)
			{
				RewardItem rewardItem = new RewardItem
				{
					Root = this.rewardGroup.GetChild(i).gameObject,
					RewardIcon = this.rewardGroup.GetChild(i).GetComponentInChildren<RewardIcon>(),
					CountText = this.rewardGroup.GetChild(i).FindChildByName("Text").GetComponent<Text>()
				};
				this.rewardItemList.Add(rewardItem);
			}
		}

		public override void SetData(IScrollItemData scrollData)
		{
			EventStageScrollData data = scrollData as EventStageScrollData;

			this.stageData = data.StageData;
			this.cardView.Set(CardDataRepository.GetCardData(data.CardName), 1, 0);
			this.titleText.SetTextTranslator(this.stageData.TitleKey);
			this.commentText.SetTextTranslator(this.stageData.CommentKey);

			this.stageNumberText.CheckDefaultFont().text = this.stageData.Number.ToString();
			// Remaining plays are clamped at zero: MaxClearCount 3 with ClearCount 5 shows "0/3",
			// not "-2/3".
			this.playableCountText.CheckDefaultFont().text = $"{Mathf.Max(0, this.stageData.MaxClearCount - data.ClearCount)}/{this.stageData.MaxClearCount}";

			// NotCleared gives "Locked" with no mark; any other state gives "ToClear" when
			// IsAvailable(ClearCount) holds, else "Cleared".
			if (this.stageData.ClearData.State == StageState.NotCleared)
			{
				this.selector.Set("Locked");
				this.startButtonSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);
			}
			else
			{
				bool isAvailable = this.stageData.IsAvailable(data.ClearCount);
				this.selector.Set(isAvailable ? "ToClear" : "Cleared");
				// Daily stages take their mark from the red-dot module's DailyStage status instead
				// of from availability.
				if (data.IsDailyStage == true)
				{
					ReddotIndicatorModule reddotInfo = GameSystem.FindModule<ReddotIndicatorModule>();
					bool dailyContent = reddotInfo.GetContentStatus(IndicatorData.DailyStage);
					this.startButtonSelector.Set(dailyContent ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
				}
				else
				{
					this.startButtonSelector.Set(isAvailable ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
				}
			}

			this.SetRewardList();
		}

		private void SetRewardList()
		{
			// A missing reward record falls back to a new RewardData rather than null.
			var rewardData = RewardDataRepository.GetRewardData(this.stageData.RepeatWinReward) ?? new RewardData();
			var rewardList = rewardData.ToList();

			var index = 0;
			// Slot i shows reward i: with 2 rewards and 4 slots, slots 0 and 1 are shown and 2 and
			// 3 hidden; rewards beyond the slot count are not shown.
			foreach (var item in this.rewardItemList)
			{
				if (index < rewardList.Count)
				{
					var reward = rewardList[index];
					item.Root.SetActive(true);
					item.RewardIcon.SetData(reward);
					item.CountText.CheckDefaultFont().text = reward.Count.ToString();
				}
				else
				{
					item.Root.SetActive(false);
				}

				index++;
			}
		}

		private void OnClickStartButton()
		{
			SoundModule.PlayUISound(UISound.Click, this.startButton.gameObject);

			// The ID is copied into a local so the action keeps this stage even if a later SetData
			// call overwrites stageData.
			var stageDataID = this.stageData.ID;
			var goAction = new Action(() =>
			{
				new SelectEventStage
				{
					StageDataID = stageDataID
				}.Dispatch();
			});
			// Runs once now, then the same action is handed to the history entry so the selection
			// can be dispatched again from there.
			goAction();

			var addHistoryMessage = new MVStateModule.AddHistory
			{
				Name = "Popup2",
				Action = goAction
			};
			addHistoryMessage.Dispatch();
		}
	}
}
