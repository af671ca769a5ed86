/*
 * One day slot in the attendance grid. SetData decides how the slot looks, and clicking it asks
 * for that day's reward using the info stored by the last SetData call.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.UI.StateSelector;
using static ZenviRen.AttendanceCheckMessage;
using ZenviRen.Localization;
using ZenviRen.Sound;

namespace ZenviRen.UI
{
	public class AttendanceRewardItem_new : MVUIPartBehaviour
	{
		[SceneObject("./")]
		private StateSelector_V3 stateSelector = null;

		[SceneObject("./Button")]
		private Button button = null;

		[SceneObject("./Text_Date")]
		private Text dateText = null;

		[SceneObject("./RewardIcon")]
		private RewardIcon rewardIcon = null;

		[SceneObject("./Text_Amount")]
		private Text countText = null;

		private AttendanceRewardInfo info = null;

		private bool weekly = false;

		protected override void Awake()
		{
			base.Awake();

			// Nothing is sent if no info was stored. After sending, the button stays disabled
			// until a later SetData call.
			button.onClick.AddListener(() =>
			{
				SoundModule.PlayUISound(UISound.Click, button.gameObject);

				if (info != null)
				{
					RequestReward request = new RequestReward();
					request.IsWeekly = weekly;
					request.RewardNameKey = info.RewardNameKey;
					request.currentIndex = info.CurrentIndex;
					request.Dispatch();

					button.interactable = false;
				}
			});
		}

		public void SetData(ProductData data, int index, AttendanceRewardState state, AttendanceRewardInfo info, bool weekly)
		{
			// Null data marks a slot with no reward. Only the Locked look is applied; the info,
			// weekly flag, button and texts keep their earlier values.
			if (data == null)
			{
				stateSelector.Set(AttendanceRewardState.Locked.ToString());
				return;
			}

			this.info = info;
			this.weekly = weekly;
			stateSelector.Set(state.ToString());

			// Only the Current day can be claimed.
			button.interactable = (state == AttendanceRewardState.Current);

			// The day number is shown with two digits, so 3 appears as "03".
			dateText.CheckDefaultFont().text = index.ToString("00");
			rewardIcon.SetData(data.Type, data.Name, data.Image);
			countText.CheckDefaultFont().text = data.Count.ToString();
		}
	}
}
