/*
 * Shows an event's stage-list screen when an Initialize message arrives: the object is hidden in
 * Awake and activated by the handler. The handler registers a back action, sets the background
 * from the given texture or from the event's cover image path, fills title, comment and stage
 * count, builds the date line and feeds the scroll list. Without an EndTime the reset-time text is
 * hidden; otherwise fewer than seven available weekdays produce a list of localized day names, and
 * a full week with both times shows a start–end range in local time. Closing hides the screen and
 * pops the state history.
 */
using ZenviRen.Localization;

namespace ZenviRen.UI
{
	using ZenviRen.AssetBundle;
	using static ZenviRen.Data.DB;
	using DG.Tweening;
	using Melvezo;
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;

	public partial class EventStageUI : MVUIPartBehaviour
	{
		/// <summary>
		/// Parent of the date text, shown or hidden depending on which date line applies.
		/// </summary>
		[SerializeField] private GameObject dateTimeGroup;
		[SerializeField] private TextTranslator stageCountText;
		public partial class Initialize : MessageBase
		{
			/// <summary>
			/// When set, used as the background instead of loading EventModeData.CoverImagePath.
			/// </summary>
			public Texture2D CoverImage;
			public ZenviRen.Data.EventModeStageGroupData EventModeData { get; set; }
			public List<EventStageScrollData> StageScrollDataList { get; set; }
		}

		[SceneObject("./Background")]
		private Image background;
		[SceneObject("./Text_Title")]
		private Text titleText;
		[SceneObject("./Text_Comment")]
		private Text commentText;
		[SceneObject("./Text_Date")]
		private Text dateText;
		[SceneObject("./Text_InitializationTime")]
		private Text resetTimeText;
		[SceneObject("./ScrollRect")]
		private MVScrollRect scrollRect;

		protected override void Awake()
		{
			base.Awake();

			// Initialized before deactivation, as the object stays inactive until the first
			// Initialize message.
			this.scrollRect.Init();

			this.gameObject.SetActive(false);
		}

		[Handler]
		private void Handler(Initialize msg)
		{
			this.gameObject.SetActive(true);

			// OnClickClose becomes the back action for this screen.
			new UIHistoryModule.PushHistory
			{
				OnBack = this.OnClickClose
			}.Dispatch();

			// Load CoverImage
			Texture2D loadedCoverImage = msg.CoverImage;
			if (loadedCoverImage != null)
			{
				// The background fades from transparent to white over 0.1 seconds.
				var noColor = new Color(0, 0, 0, 0);
				this.background.color = noColor;
				this.background.DOColor(Color.white, 0.1f);
				// The sprite covers the whole texture with a centered pivot; its name is "<web>"
				// plus the event Id, and HideAndDontSave keeps it out of the hierarchy and scene
				// saving.
				var coverImage = Sprite.Create(loadedCoverImage, Rect.MinMaxRect(0.0f, 0.0f, loadedCoverImage.width, loadedCoverImage.height), Vector2.one * 0.5f);
				coverImage.name = "<web>" + msg.EventModeData.Id;
				coverImage.hideFlags = HideFlags.HideAndDontSave;
				this.background.sprite = coverImage;
			}
			else
			{
				this.background.sprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.EventModeData.CoverImagePath, "character");
			}
			this.titleText.SetTextTranslator(msg.EventModeData.TitleKey);
			this.commentText.SetTextTranslator(msg.EventModeData.CommentKey);
			this.stageCountText.SetStringFormatArgs(msg.StageScrollDataList.Count);
			this.stageCountText.ApplyTranslate();

			if (msg.EventModeData.EndTime == null)
			{
				this.resetTimeText.SetActive(false);
			}
			else
			{
				var utcNow = DateTime.UtcNow;
				// Next UTC midnight; its local time minus itself gives the whole-hour offset, e.g.
				// UTC+9 gives 9 and "+9", UTC-5 gives "-5", and a +5:30 zone gives 5 since only
				// Hours is taken.
				var endOfToday = new DateTime(utcNow.Year, utcNow.Month, utcNow.Day) + TimeSpan.FromDays(1);
				var localEndOfToday = endOfToday.ToLocalTime();
				var offset = (localEndOfToday - endOfToday).Hours;
				var timeZone = offset < 0 ? offset.ToString() : $"+{offset}";
				this.resetTimeText.SetActive(true);
				this.resetTimeText.CheckDefaultFont().text = "AM 06:00";

				// A restricted weekday set takes priority over the start–end range.
				if (msg.EventModeData.AvailableDayOfWeekSet.Count < 7)
				{
					this.dateTimeGroup.SetActive(true);

					var localeCode = LocalizationDataRepository.TargetLanguage.ToLocaleCode();
					var dateCulture = new CultureInfo(localeCode);

					var dayOfWeekStringBuilder = new System.Text.StringBuilder();
					dayOfWeekStringBuilder.Append("<Color=#ffd300>");
					foreach (var dayOfWeek in msg.EventModeData.AvailableDayOfWeekSet)
					{
						// The DayOfWeek value indexes DayNames (Sunday is 0), giving names in the
						// target language's culture.
						var dayOfWeekString = dateCulture.DateTimeFormat.DayNames[(int)dayOfWeek];
						dayOfWeekStringBuilder.Append(dayOfWeekString);
						dayOfWeekStringBuilder.Append(", ");
					}
					// Drops the ", " after the last name, so Monday and Friday become "Monday,
					// Friday".
					dayOfWeekStringBuilder.Remove(dayOfWeekStringBuilder.Length - 2, 2);
					dayOfWeekStringBuilder.Append("</Color>");

					// The localized template takes the day list as its argument; when it is empty
					// the list is shown alone.
					var formatString = LocalizationDataRepository.TranslateText("Text/EventMode/AvailableDayOfWeek");
					if (formatString.IsNullOrEmpty())
					{
						this.dateText.text = dayOfWeekStringBuilder.ToString();
					}
					else
					{
						this.dateText.text = string.Format(formatString, dayOfWeekStringBuilder.ToString());
					}
					this.dateText.font = FontManager.FindFont(LocalizationDataRepository.TargetLanguage, FontPurpose.Other);
				}
				else if (msg.EventModeData.StartTime is DateTime startTime && msg.EventModeData.EndTime is DateTime endTime)
				{
					var localStartTime = startTime.ToLocalTime();
					var localEndTime = endTime.ToLocalTime();

					// A 12-hour clock with AM/PM designator, formatted with the current culture.
					var localStartTimeString = localStartTime.ToString("yyyy.MM.dd hh:mm tt");
					var localEndTimeString = localEndTime.ToString("yyyy.MM.dd hh:mm tt");

					this.dateTimeGroup.SetActive(true);
					this.dateText.CheckDefaultFont().text = $"{localStartTimeString}  -  {localEndTimeString} (UTC {timeZone})";
				}
				else
				{
					this.dateTimeGroup.SetActive(false);
				}
			}

			// The scroll list starts from position 0.
			this.scrollRect.SetData(msg.StageScrollDataList, 0f, 0);
		}

		/// <summary>
		/// Called as the history back action.
		/// </summary>
		private void OnClickClose()
		{
			this.gameObject.SetActive(false);
			new MVStateModule.PopHistory().Dispatch();
		}
	}
}
