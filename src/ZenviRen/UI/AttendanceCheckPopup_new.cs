/*
 * Shows the monthly and weekly attendance rewards in one popup and switches between two groups of
 * reward slots. Awake wires the close, tab and completion-reward buttons to dispatch messages,
 * then collects the slot items. Initialize picks the starting tab, sets the red-dot marks and
 * opens the popup. A tab change dispatches a RefreshCall. An UpdateAttendanceCheckPopup message
 * either switches the tab or stores reward info and rebuilds the visible tab through InitMonthly
 * or InitWeekly, both of which fill slots via SetRewardData. The toggle selectors are assigned
 * only in Initialize, so it must run before any update message arrives.
 */
using Melvezo;
using static Melvezo.ToyModule;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.UI.StateSelector;
using ZenviRen.ReddotIndicator;
using EvtaRel;
using DG.Tweening;
using IxmeZa;
using static ZenviRen.AttendanceCheckMessage;
using ZenviRen.Sound;

namespace ZenviRen.UI
{
	using static ZenviRen.Data.DB;
	public class AttendanceCheckPopup_new : BasePopup
	{
		[SerializeField] private GameObject tabBG;
		[SerializeField] private TextTranslator weekEventPeriodText;
		[SceneObject("./Background")]
		private BackgroundTrigger bgTrigger = null;

		[SceneObject("./TabUI")]
		private Tab.TabUI tabUI = null;

		[SceneObject("./MonthlyGroup")]
		private Transform monthlyGroup = null;

		[SceneObject("./MonthlyGroup/ScrollRect/Content")]
		private GridLayoutGroup monthGrid = null;

		[SceneObject("./MonthlyGroup/RewardIcon")]
		private RewardIcon monthCompRewardIcon = null;

		[SceneObject("./MonthlyGroup/Text_EventSubject")]
		private Text monthCompSubjectText = null;

		[SceneObject("./MonthlyGroup/Text_EventComment")]
		private Text monthCompCommentText = null;

		[SceneObject("./MonthlyGroup/ReceiveButton")]
		private Button monthCompRewardButton = null;

		[SceneObject("./WeeklyGroup")]
		private Transform weeklyGroup = null;

		[SceneObject("./WeekEventImage")]
		private Image weekCompImage = null;

		[SceneObject("./WeeklyGroup/Text_EventSubject 1")]
		private Text weekCompSubjectText1 = null;

		[SceneObject("./WeeklyGroup/Text_EventSubject 2")]
		private Text weekCompSubjectText2 = null;

		[SceneObject("./WeeklyGroup/Text_EventComment")]
		private Text weekCompCommentText = null;

		[SceneObject("./WeeklyGroup/ReceiveGroup")]
		private StateSelector_V3 weekCompRewardSelector = null;

		[SceneObject("./WeeklyGroup/ReceiveButton")]
		private Button weekCompRewardButton = null;

		[SceneObject("./WeeklyGroup/RewardIcon")]
		private RewardIcon weekCompRewardIcon = null;

		[SceneObject("./Button_Close")]
		private Button closeButton = null;

		private List<AttendanceRewardItem_new> monthlyRewardItemList = null;

		private List<AttendanceRewardItem_new> weeklyRewardItemList = null;

		private AttendanceRewardInfo rewardInfo = null;

		/// <summary>
		/// Set only by the tab listener. The update handler reads it to choose which group to
		/// rebuild, and SetRewardData passes it on as the slots' weekly flag.
		/// </summary>
		private ZenviRen.AttendanceCheckMessage.Tab currentTab = ZenviRen.AttendanceCheckMessage.Tab.Monthly;

		/// <summary>
		/// Null until Initialize runs. The update handler and both Init methods use these selectors
		/// without checking for null.
		/// </summary>
		private StatusSelector monthlyToggleStatusSelector;
		private StatusSelector weeklyToggleStatusSelector;

		protected override void Awake()
		{
			base.Awake();

			bgTrigger.AddListener(() =>
			{
				Close();
				SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
			});

			closeButton.onClick.AddListener(() =>
			{
				Close();
				SoundModule.PlayUISound(UISound.Cancel, closeButton.gameObject);
			});

			// The toggle index is cast straight to the Tab value, so the toggle order must match
			// that enum.
			tabUI.onValueChange.AddListener((index) =>
			{
				currentTab = (ZenviRen.AttendanceCheckMessage.Tab)index;
				AttendanceCheckModule.RefreshCall refreshCall = new AttendanceCheckModule.RefreshCall();
				refreshCall.IsWeekly = (currentTab == ZenviRen.AttendanceCheckMessage.Tab.Weekly);
				refreshCall.Dispatch();
			});

			monthCompRewardButton.onClick.AddListener(() =>
			{
				// The button is disabled before dispatch so the request cannot be sent twice. Only
				// InitMonthly computes interactable again.
				monthCompRewardButton.interactable = false;
				RequestCompReward requestCompReward = new RequestCompReward();
				requestCompReward.IsWeekly = false;
				requestCompReward.RewardNameKey = string.Empty;
				requestCompReward.Dispatch();
			});

			weekCompRewardButton.onClick.AddListener(() =>
			{
				weekCompRewardButton.interactable = false;
				RequestCompReward requestCompReward = new RequestCompReward();
				requestCompReward.IsWeekly = true;
				requestCompReward.RewardNameKey = string.Empty;
				requestCompReward.Dispatch();
			});

			// Inactive children are included too. Hierarchy order decides which slot shows which
			// day in SetRewardData.
			monthlyRewardItemList = new List<AttendanceRewardItem_new>(monthlyGroup.GetComponentsInChildren<AttendanceRewardItem_new>(true));
			weeklyRewardItemList = new List<AttendanceRewardItem_new>(weeklyGroup.GetComponentsInChildren<AttendanceRewardItem_new>(true));
		}

		public void Initialize(bool isMonthRewardReceive, bool isWeekRewardReceive, bool isWeekPeriod)
		{
			// Toggle 1 carries the monthly red dot and toggle 0 the weekly one.
			monthlyToggleStatusSelector = tabUI.GetToggleByIndex(1).GetComponent<StatusSelector>();
			weeklyToggleStatusSelector = tabUI.GetToggleByIndex(0).GetComponent<StatusSelector>();

			// The weekly tab opens first only during a week period while its reward is still
			// unclaimed. Otherwise the monthly toggle is selected and the weekly dot is lit if the
			// weekly reward has not been received.
			if (isWeekRewardReceive == false && isWeekPeriod == true)
			{
				tabUI.SetIndex(0, true);
				monthlyToggleStatusSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);
			}
			else
			{
				tabUI.SetIndex(1, true);
				string state = isWeekRewardReceive == true ? ReddotIndicatorModule.NEW_MARK_OFF : ReddotIndicatorModule.NEW_MARK_ON;
				weeklyToggleStatusSelector.Set(state);
			}

			// The tab background is shown only during a week period.
			tabBG.SetActive(isWeekPeriod);

			CreateTapjoyPlacement tapjoyPlacement = new CreateTapjoyPlacement();
			tapjoyPlacement.placementID = "EnterAttendance";
			tapjoyPlacement.Dispatch();

			Open();
		}

		#region Event Handler
		[Handler]
		private void OnHandler(CloseAttendanceCheckPopup msg)
		{
			QuickClose();
		}

		[Handler]
		private void OnHandle(UpdateAttendanceCheckPopup msg)
		{
			// A tab-switch message carries no reward data. Reward data arrives in a separate
			// message that has no ChangeTab value.
			if (msg.ChangeTab != null)
			{
				tabUI.SetIndex((int)msg.ChangeTab, true);

				if (msg.ChangeTab == ZenviRen.AttendanceCheckMessage.Tab.Monthly)
				{
					monthlyToggleStatusSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);
				}
				else
				{
					weeklyToggleStatusSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);
				}
			}
			else
			{
				rewardInfo = msg.RewardInfo;

				if (currentTab == ZenviRen.AttendanceCheckMessage.Tab.Monthly)
				{
					InitMonthly();
				}
				else
				{
					InitWeekly();
				}
			}
		}
		#endregion

		/// <summary>
		/// Sets each slot's state from the day index. For example, with currentIndex 3 and
		/// isReceive false, slots 0–2 are Received, slot 3 is Current and the rest are Locked; with
		/// isReceive true, slot 3 is Received. Slots past DailyRewards get null data, and day
		/// numbers shown are 1-based.
		/// </summary>
		private void SetRewardData(List<AttendanceRewardItem_new> itemList, AttendanceRewardGroupData rewardGroup, int currentIndex, bool isReceive)
		{
			List<ProductData> dataList = rewardGroup.DailyRewards;
			for (int i = 0; i < itemList.Count; ++i)
			{
				AttendanceRewardState state = AttendanceRewardState.Locked;
				if (i < dataList.Count)
				{
					ProductData data = dataList[i];

					if (i < currentIndex)
					{
						state = AttendanceRewardState.Received;
					}
					else if (i == currentIndex)
					{
						state = isReceive ? AttendanceRewardState.Received : AttendanceRewardState.Current;
					}
					else
					{
						state = AttendanceRewardState.Locked;
					}

					itemList[i].SetData(data, i + 1, state, rewardInfo, (currentTab == ZenviRen.AttendanceCheckMessage.Tab.Weekly));
				}
				else
				{
					itemList[i].SetData(null, i + 1, state, rewardInfo, (currentTab == ZenviRen.AttendanceCheckMessage.Tab.Weekly));
				}
			}
		}

		private void InitMonthly()
		{
			monthlyGroup.SetActive(true);
			weeklyGroup.SetActive(false);

			if (rewardInfo != null)
			{
				AttendanceRewardGroupData rewardGroup = AttendanceRewardDataRepository.FindRewards(AttendanceRewardType.Monthly, rewardInfo.RewardNameKey);
				if (rewardGroup != null)
				{
					SetRewardData(monthlyRewardItemList, rewardGroup, rewardInfo.CurrentIndex, rewardInfo.IsReceive);

					var rectTf = monthGrid.transform as RectTransform;

					float cellSizeY = monthGrid.cellSize.y;
					float spacingY = monthGrid.spacing.y;

					// Counts the grid rows above the current day. For example, with CurrentIndex 9
					// and constraintCount 7, groupCount is 1 and pos is cellSizeY plus 2 ×
					// spacingY. The content's y position then tweens there over 0.5 seconds.
					int groupCount = (rewardInfo.CurrentIndex / monthGrid.constraintCount);
					float pos = (cellSizeY * groupCount) + spacingY * (groupCount + 1);

					Sequence sequence = DOTween.Sequence();

					sequence.Append(DOTween.To(() => rectTf.anchoredPosition.y, _ => rectTf.anchoredPosition = rectTf.anchoredPosition.OverrideY(_),
						pos, 0.5f).SetEase(Ease.OutExpo));

					sequence.Play();

					monthlyToggleStatusSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);

					ProductData product = rewardGroup.CompleteReward;

					monthCompRewardIcon.SetData(product.Type, product.Name, product.Image);
					// The weekly event image sits outside WeeklyGroup, so it has to be hidden here
					// by hand.
					weekCompImage.SetActive(false);

					monthCompSubjectText.SetTextTranslator(rewardGroup.TitleKey, (rewardInfo.CurrentIndex + 1));
					monthCompCommentText.SetTextTranslator(rewardGroup.DescKey, rewardGroup.DailyRewards.Count, product.GetDisplayNameWithCount());
					// The button is enabled only when every daily reward is done and the
					// completion reward is unclaimed. For example, with 28 daily rewards,
					// CurrentIndex must be 28 and IsReceive false.
					monthCompRewardButton.interactable = (rewardInfo.CurrentIndex == rewardGroup.DailyRewards.Count && rewardInfo.IsReceive == false);

					var attendanceCheckModule = GameSystem.FindModule<AttendanceCheckModule>();
					// The other tab's red dot comes from the module's state, not from rewardInfo.
					string state = !attendanceCheckModule.IsRewardNotReceived(AttendanceRewardType.Weekly) ? ReddotIndicatorModule.NEW_MARK_OFF : ReddotIndicatorModule.NEW_MARK_ON;
					weeklyToggleStatusSelector.Set(state);
				}
			}
		}

		private void InitWeekly()
		{
			monthlyGroup.SetActive(false);
			weeklyGroup.SetActive(true);

			if (rewardInfo != null)
			{
				AttendanceRewardGroupData rewardGroup = AttendanceRewardDataRepository.FindRewards(AttendanceRewardType.Weekly, rewardInfo.RewardNameKey);
				if (rewardGroup != null)
				{
					SetRewardData(weeklyRewardItemList, rewardGroup, rewardInfo.CurrentIndex, rewardInfo.IsReceive);

					var attendanceCheckModule = GameSystem.FindModule<AttendanceCheckModule>();
					string state = !attendanceCheckModule.IsRewardNotReceived(AttendanceRewardType.Monthly) ? ReddotIndicatorModule.NEW_MARK_OFF : ReddotIndicatorModule.NEW_MARK_ON;
					monthlyToggleStatusSelector.Set(state);

					weeklyToggleStatusSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);

					weekCompImage.SetActive(true);
					weekCompImage.sprite = BundleResources.Load<Sprite>(rewardGroup.ImagePath);
					weekCompImage.SetNativeSize();
					weekCompImage.rectTransform.anchoredPosition = rewardGroup.ImageOffset;

					weekCompSubjectText1.SetTextTranslator(rewardGroup.TitleKey, (rewardInfo.CurrentIndex + 1));
					weekCompSubjectText2.SetTextTranslator(rewardGroup.SubtitleKey);
					weekCompCommentText.SetTextTranslator(rewardGroup.DescKey, rewardGroup.DailyRewards.Count, rewardGroup.CompleteReward.GetDisplayNameWithCount());

					DateTime startDate = rewardGroup.StartDate;
					DateTime endDate = rewardGroup.EndDate;
					// The same border hour is used for both the start and the end of the period
					// text.
					var startTimeSpan = new EvtaRel.EpochDateBorder.BorderAttendance().BorderTime;
					int hourTimeSpan = startTimeSpan.Hours;

					weekEventPeriodText.SetStringFormatArgs(new object[] { startDate.Year, startDate.Month, startDate.Day, hourTimeSpan, endDate.Year, endDate.Month, endDate.Day, hourTimeSpan });
					weekEventPeriodText.ApplyTranslate();

					ProductData product = rewardGroup.CompleteReward;
					weekCompRewardIcon.SetData(product.Type, product.Name, product.Image);

					// The state names must match the states defined on the selector. The rule is
					// the same as the monthly button's interactable check.
					weekCompRewardSelector.Set((rewardInfo.CurrentIndex == rewardGroup.DailyRewards.Count && rewardInfo.IsReceive == false) ? "Enable" : "Disable");
				}
			}
		}
	}
}
