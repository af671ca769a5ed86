/*
 * Runs the guild chat panel. A Show message fills in the guild header and the experience gauge,
 * and Hide hides the panel. A card request row, which Show or UpdateCardRequestRow can set, locks
 * the request button and starts a countdown that unlocks it when the row expires. Typed chat is
 * sent out as a SendChatData message. Each frame, the scroll area is raised above the on-screen
 * keyboard, using resting positions that Start records before it deactivates the panel to wait for
 * Show.
 */
using System;
using Melvezo;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.ReddotIndicator;
using ZenviRen.Sound;
using static ZenviRen.UI.Guild.GuildMessage;
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.ResolutionModule;

namespace ZenviRen.UI.Guild
{
	using static ZenviRen.Data.DB;
	public class GuildChatUI : MVUIPartBehaviour
	{
		public class Show : MessageBase
		{
			public GuildDetailData  DetailData;
			public CardRequestRow   CardRequestRow;
		}
		public class Hide : MessageBase
		{
		}
		public class UpdateCardRequestRow : MessageBase
		{
			public CardRequestRow   CardRequestRow;
		}

		[SceneObject("./GuildInfo/Emblem")]
		private Image emblem;
		[SceneObject("./GuildInfo/GuildName")]
		private Text  guildNameText;
		[SceneObject("./GuildInfo/Text_Lv")]
		private Text  guildLevelText;
		[SceneObject("./LevelGauge")]
		private MVProgressBar guildExpBar;
		[SceneObject("./LevelGauge/Text_Gauge")]
		private Text  guildExpText;
		[SceneObject("./GuildInfo/Text_Members")]
		private Text  guildMemberCountText;
		[SceneObject("./GuildInfo/Text_WeeklySupport")]
		private Text  guildWeeklySupportText;
		[SceneObject("./GuildInfo/Text_Notice")]
		private Text  guildNoticeText;
		[SceneObject("./EtcButton")]
		private Button etcButton;
		[SceneObject("./ChatInputField")]
		private InputField chatInputField;
		[SceneObject("./Text_RequestTime")]
		private Text requestCardTimeText;
		[SceneObject("./RequestCardButton")]
		private Button requestCardButton;
		[SceneObject("./ScrollRect")]
		private Transform scrollRectTF;
		[SceneObject("./InputGroup")]
		private Transform inputGroupTF;
		/// <summary>
		/// Resting local Y positions read in Start; Update always offsets the scroll area from
		/// scrollRectY rather than from its current position, so the shift never accumulates.
		/// </summary>
		private float scrollRectY = 0;
		private float inputGroupY = 0;

		/// <summary>
		/// Runs ResetTimerChore; every caller cancels it before Execute so at most one countdown is
		/// running, and OnDestroy cancels it.
		/// </summary>
		Melvezo.Chore resetTimerChore;
		CardRequestRow cardRequestRow;

		/// <summary>
		/// Height of the chat input bar, subtracted from the keyboard height when the scroll area
		/// is lifted.
		/// </summary>
		[SerializeField]
		private float chatInputVarHeight = 115;

		protected override void Awake()
		{
			base.Awake();

			etcButton.onClick.AddListener(OnClickEtcButton);
			chatInputField.onEndEdit.AddListener(OnEndEditChatInput);
			requestCardButton.onClick.AddListener(OnClickRequestCardListButton);

			resetTimerChore = Melvezo.Chore.Create(ResetTimerChore);
		}

		protected override void Start()
		{
			base.Start();
			scrollRectY = scrollRectTF.localPosition.y;
			inputGroupY = inputGroupTF.localPosition.y;
			UnityEngine.Debug.Log("Start inputGroupY: " + inputGroupY + "scrollRectY: " + scrollRectY);
			// Positions must be captured while the layout is in place; hiding afterwards keeps the
			// panel closed until a Show message activates it.
			gameObject.SetActive(false);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			// Clears any unsent draft whenever the panel is hidden.
			chatInputField.text = string.Empty;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			resetTimerChore.Cancel();
		}

		void Update()
		{
			// While the keyboard is visible the scroll Y becomes base + keyboard height - input
			// bar height - notch bottom margin, e.g. -500 + 800 - 115 - 34 = 151; a failed height
			// query counts as 0. Otherwise the base Y is restored.
			if(TouchScreenKeyboard.visible)
			{
				var keyboardHeight = new GetKeyboardHeight();
				var keyboardHeightValue = keyboardHeight.Query() ? keyboardHeight.Height : 0;

				float marginBottom = 0;
				var notchSupport = GetComponentInParent<NotchSupport>();
				if (notchSupport != null && notchSupport.enabled){
					marginBottom = notchSupport.MarginBottom;
				}
				Debug.Log($"inputGroupY    : {inputGroupY}\nscrollRectY   : {scrollRectY}\nkeyboardHeight: {keyboardHeightValue}\ninputVarHeight: {chatInputVarHeight}\nmarginBottom  : {marginBottom}");
 
				scrollRectTF.localPosition = scrollRectTF.localPosition.OverrideY(scrollRectY + keyboardHeightValue - chatInputVarHeight - marginBottom); 
			}
			else
			{
				scrollRectTF.localPosition = scrollRectTF.localPosition.OverrideY(scrollRectY);
			}
		}

		[Handler]
		void OnHandler(Show msg)
		{
			gameObject.SetActive(true);

			var detailData = msg.DetailData;

			emblem.sprite = GuildEmblemDataTable.GetEmblem(detailData.OptionData.EmblemName);
			guildNameText.CheckDefaultFont().text = detailData.BasicData.GuildName;
			guildLevelText.CheckDefaultFont().text = string.Format("LV.{0}", detailData.GuildLevel);
			guildMemberCountText.CheckDefaultFont().text = string.Format("{0}/{1}", detailData.MemberCount, detailData.MaxMember);
			guildWeeklySupportText.CheckDefaultFont().text = detailData.WeeklySurpport.ToString();
			guildNoticeText.CheckDefaultFont().text = detailData.OptionData.Notice;
			if(guildNoticeText.text.IsNullOrEmpty())
				guildNoticeText.CheckDefaultFont().text = LocalizationDataRepository.TranslateText("Text/Guild/EmptyNotice");
			// Guards the division: GuildExp 45 of MaxExp 120 gives a bar of 0.375 and text "37%"
			// because of the floor; MaxExp of 0 or less shows a full bar and "100%".
			if(detailData.MaxExp > 0)
			{
				guildExpBar.Value = (float)detailData.GuildExp / (float)detailData.MaxExp;
				guildExpText.CheckDefaultFont().text = string.Format("{0}%", Mathf.FloorToInt((float)detailData.GuildExp / (float)detailData.MaxExp * 100.0f));
			}
			else
			{
				guildExpBar.Value = 1;
				guildExpText.CheckDefaultFont().text = "100%";
			}
			cardRequestRow = msg.CardRequestRow;
			// No pending request: hide the timer and allow requesting. A pending request locks the
			// button and restarts the countdown from the new row.
			if(cardRequestRow == null)
			{
				requestCardTimeText.SetActive(false);
				requestCardButton.interactable = true;
				resetTimerChore.Cancel();
			}
			else
			{
				requestCardTimeText.SetActive(true);
				requestCardButton.interactable = false;
				resetTimerChore.Cancel();
				resetTimerChore.Execute();
			}

			// The etc button's new-mark follows the GUILD_UI_ETC flag in the guild state,
			// refreshed here and on UpdateJoinRequestReddotUI.
			etcButton.GetComponent<StatusSelector>().Set(GuildModule.Guild_State[GUILD_STATE.GUILD_UI_ETC] ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);

			new ToyModule.CreateTapjoyPlacement { placementID = "EnterGuildChat" }.Dispatch();
		}

		[Handler]
		void OnHandler(Hide msg)
		{
			gameObject.SetActive(false);
		}

		[Handler]
		void OnHandler(UpdateCardRequestRow msg)
		{
			// Same handling as in Show, for a request row that changes while the panel is open.
			cardRequestRow = msg.CardRequestRow;
			if(cardRequestRow == null)
			{
				requestCardTimeText.SetActive(false);
				requestCardButton.interactable = true;
				resetTimerChore.Cancel();
			}
			else
			{
				requestCardTimeText.SetActive(true);
				requestCardButton.interactable = false;
				resetTimerChore.Cancel();
				resetTimerChore.Execute();
			}
		}

		[Handler]
		void OnHandler(GuildMessage.UpdateJoinRequestReddotUI msg)
		{
			etcButton.GetComponent<StatusSelector>().Set(GuildModule.Guild_State[GUILD_STATE.GUILD_UI_ETC] ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
		}

		[System.Diagnostics.DebuggerHidden]
		System.Collections.IEnumerator ResetTimerChore()
		{
			// Waits frame by frame until a request row exists, since the chore can be started
			// before one is set.
			while(cardRequestRow == null)
				yield return WaitFor.Update();

			string remainTimeTitle = LocalizationDataRepository.TranslateText("Text/GuildScene/Root/GuildMain Canvas/GuildChatUI/Anchor/ScrollRect/ChatScrollItem_RequestCard/ContentsGroup/Text_RemainTime/Text_RemainTimeTitle/1413CA30");
			// Remaining time is the row's UTC expiry minus the current UTC time, recomputed every
			// second inside the loop so the display tracks the clock.
			var timeData = cardRequestRow.expire.ToDateTime(SilvervineServerEngine.Timezone.UTC) - DateTime.UtcNow;

			while(timeData.Ticks > 0)
			{
				timeData = cardRequestRow.expire.ToDateTime(SilvervineServerEngine.Timezone.UTC) - DateTime.UtcNow;

				// Shows the largest nonzero unit: days alone, else hours with minutes, else
				// minutes with seconds. For example 1h 5m picks the hours branch. Under one minute
				// no branch matches and the text keeps its last value until expiry.
				if(timeData.Days > 0)
				{
					var day = string.Format(LocalizationDataRepository.TranslateText("Text/Time/Days"), timeData.Days);
					requestCardTimeText.CheckDefaultFont().text = string.Format("{0} {1}", remainTimeTitle, day);
				}
				else if(timeData.Hours > 0)
				{
					var hour = string.Format(LocalizationDataRepository.TranslateText("Text/Time/HoursAgo"), timeData.Hours, timeData.Minutes);
					requestCardTimeText.CheckDefaultFont().text = string.Format("{0} {1}", remainTimeTitle, hour);
				}
				else if(timeData.Minutes > 0)
				{
					var minutes = string.Format(LocalizationDataRepository.TranslateText("Text/Time/Miniutes"), timeData.Minutes);
					var seconds = string.Format(LocalizationDataRepository.TranslateText("Text/Time/Seconds"), timeData.Seconds);
					requestCardTimeText.CheckDefaultFont().text = string.Format("{0} {1:00}:{2:00}", remainTimeTitle, minutes, seconds);
				}

				yield return WaitFor.Seconds(1);
			}

			// Once the expiry has passed, the request can be made again and the timer text is
			// hidden.
			requestCardButton.interactable = true;
			requestCardTimeText.SetActive(false);
		}

		void OnClickEtcButton()
		{
			new Call_GuildEtcPopup().Dispatch();

			SoundModule.PlayUISound(UISound.Click, etcButton.gameObject);
		}

		void OnEndEditChatInput(string text)
		{
			// An empty submission, such as leaving the field without typing, sends nothing.
			if(text == string.Empty)
				return;

			var chatData = new ChatData_Chat();
			// Marked as the local player's own line before it is dispatched.
			chatData.ChatType = ChatType.Chat_Me;

			chatData.ChatText = text;
			var chatText = chatData;
			new SendChatData { ChatData = chatText }.Dispatch();

			// Cleared after sending so the same text is not sent again on the next end-edit.
			chatInputField.text = string.Empty;
		}

		void OnClickRequestCardListButton()
		{
			// Opens the request card list popup through a dispatched message, then plays the click
			// sound on the button.
			new Call_RequestCardListPopup().Dispatch();
			SoundModule.PlayUISound(UISound.Click, requestCardButton.gameObject);
		}
	}
}
