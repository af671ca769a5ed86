/*
 * Displays one event quest as a scroll row: its title, optional comment, objectives, rewards,
 * overall percentage and a reward-claim button. Awake caches the objective and reward slots found
 * under the row's children and wires the button to dispatch a ReceiveReward message. SetData must
 * come after Awake, since it fills those cached slots from an EventQuestScrollData and keeps that
 * data for the button handler and SetState.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
	public class EventQuestScrollItem : ScrollItem
	{
		public class RewardItem
		{
			public GameObject Root;
			public RewardIcon RewardIcon;
			public Text CountText;
		}
		/// <summary>
		/// 이벤트 보상 수령 요청.
		/// </summary>
		public class ReceiveReward : MessageBase
		{
			public EventNewsItem EventNewsItem;
			public string QuestName;
		}

		[SceneObject("./")]
		StateSelector.StateSelector_V3 selector;
		[SceneObject("./Text_Title")]
		Text titleText;
		[SceneObject("./Text_Comment")]
		Text commentText;
		[SceneObject("./Text_Progress")]
		Text progressText;
		[SceneObject("./CheckBoxContents")]
		Transform objectiveGroup;
		[SceneObject("./Button_ReceiveItem")]
		Button receiveButton;
		[SceneObject("./Button_ReceiveItem")]
		StatusSelector receiveButtonSelector;
		[SceneObject("./RewardList")]
		Transform rewardGroup;

		private EventQuestScrollData data;
		private List<EventQuestObjectiveItem> objectiveItemList;
		private List<RewardItem> rewardItemList;

		protected override void Awake()
		{
			base.Awake();
			receiveButton.onClick.AddListener(() =>
			{
				// The button stays disabled after a tap until the next SetData recomputes it, so
				// one press sends one request.
				receiveButton.interactable = false;
				ReceiveReward msg = new ReceiveReward();
				msg.EventNewsItem = data.EventNewsItem;
				msg.QuestName = data.QuestName;
				msg.Dispatch();
				SoundModule.PlayUISound(UISound.Confirm, receiveButton.gameObject);
			});
			// The slot count is fixed by the scene's children, so objectives beyond the number of
			// slots are not shown.
			objectiveItemList = new List<EventQuestObjectiveItem>(objectiveGroup.GetComponentsInChildren<EventQuestObjectiveItem>());
			rewardItemList = new List<RewardItem>();
			for (var i = 0; i < rewardGroup.childCount; i++)
			{
				rewardItemList.Add(new RewardItem()
				{
					Root = rewardGroup.GetChild(i).gameObject,
					RewardIcon = rewardGroup.GetChild(i).GetComponentInChildren<RewardIcon>(),
					CountText = rewardGroup.GetChild(i).FindChildByName("Text").GetComponent<Text>()
				});
			}
		}

		public override void SetData(IScrollItemData scrollData)
		{
			data = scrollData as EventQuestScrollData;
			var eventQuestUIData = data.EventQuestUIData;
			var objectiveDataList = data.ObjectiveDataList;
			titleText.SetTextTranslator(eventQuestUIData.TitleKey);
			commentText.SetTextTranslator(eventQuestUIData.CommentKey);
			// The comment is hidden when its translated text comes out empty.
			commentText.SetActive(commentText.text.IsNullOrEmpty() == false);

			var totalProgress = 0;
			var totalMax = 0;

			for (var i = 0; i < objectiveItemList.Count; i++)
			{
				var itemUI = objectiveItemList[i];
				if (i < objectiveDataList.Count)
				{
					var objectiveData = objectiveDataList[i];
					itemUI.SetActive(true);
					itemUI.SetData(objectiveData);

					totalProgress += objectiveData.ProgressCount;
					totalMax += objectiveData.MaxCount;
				}
				else
				{
					itemUI.SetActive(false);
				}
			}

			SetRewardList();

			// Clamps overflow, e.g. progress 7 against a maximum of 5 shows 100%, not 140%.
			totalProgress = Mathf.Min(totalProgress, totalMax);
			// The value is floored, so 2 of 3 shows 66%.
			progressText.text = $"{Mathf.FloorToInt(((float)totalProgress / totalMax) * 100)}%";

			// Exists on an empty objective list returns false, so a quest with no objectives
			// counts as complete.
			var isReceiveButtonTouchable = false == data.IsReceive && objectiveDataList.Exists(x => x.ProgressCount < x.MaxCount) == false;
			receiveButtonSelector.Set(isReceiveButtonTouchable ? "On" : "Off");
			receiveButton.interactable = isReceiveButtonTouchable;

			SetState();
		}

		void SetState()
		{
			if (data.IsReceive)
			{
				selector.Set("EventQuestCompleted");
				// A received quest forces the button's look to Off, overriding the value set in
				// SetData.
				receiveButtonSelector.Set("Off");
			}
			else
			{
				var siblingIndex = transform.GetSiblingIndex();
				// Only the row at sibling index 0 shows the default state; every later unreceived
				// row is shown as locked.
				if (siblingIndex == 0)
					selector.Set("EventQuestDefault");
				else
					selector.Set("EventQuestLocked");
			}
		}

		void SetRewardList()
		{
			var rewardList = data.EventQuestUIData.RewardList;
			for (var i = 0; i < rewardItemList.Count; i++)
			{
				var rewardItem = rewardItemList[i];
				// Reward slots beyond the reward list are hidden, and extra rewards beyond the
				// slot count are not shown.
				if (i < rewardList.Count)
				{
					var reward = rewardList[i];
					rewardItem.Root.SetActive(true);
					rewardItem.RewardIcon.SetData(reward);
					rewardItem.CountText.CheckDefaultFont().text = reward.Count.ToString();
				}
				else
				{
					rewardItem.Root.SetActive(false);
				}
			}
		}
	}
}
