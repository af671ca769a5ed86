/*
 * Renders one entry of an event list from either an event-mode stage group or an event news item,
 * and sends a selection message when its start button is pressed. SetData clears both data fields
 * and then fills the title, comment, decoration image, cover background, date labels and the
 * button's new-mark state. Afterwards at most one of the two fields is non-null, and OnClick and
 * the reddot handler branch on which one it is. A countdown coroutine run through Chore.Execute
 * updates the remaining-time label until the end time passes. It is cancelled on each SetData, on
 * disable and on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.ReddotIndicator;
using static ZenviRen.ReddotMessage;
using ZenviRen.Sound;
using ZenviRen.UI.StateSelector;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using static MVStateModule;
using UnityEngine;
using UnityEngine.UI;
using SilvervineServerEngine;
using System.Text;
using ZenviRen.Protocol;
using static ZenviRen.EventNewsModule;

namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    public partial class EventModeScrollItem : ScrollItem
    {
        /// <summary>
        /// Each of these two labels shows either a formatted local date or a weekday list,
        /// depending on whether the stage group is limited to certain weekdays.
        /// </summary>
        [SerializeField] private TextTranslator endDateText;
        [SerializeField] private TextTranslator startDateText;
        /// <summary>
        /// Dispatched by OnClick for event-mode data, carrying the stage group id, cover texture
        /// and daily flag copied from the scroll data.
        /// </summary>
        public class SelectEventMode : MessageBase
        {
            public string StageGroupId { get; set; }
            public Texture2D CoverImageTexture { get; set; }
            public bool IsDailyStage { get; set; }
        }

        /// <summary>
        /// Dispatched by OnClick for news data, carrying the news item and its cover texture.
        /// </summary>
        public class SelectEventNews : MessageBase
        {
            public EventNewsItem EventNewsItem { get; set; }
            public Texture2D CoverImageTexture { get; set; }
        }

        // Components
        [SceneObject("./")]
        private StateSelector_V3 selector;

        [SceneObject("./ModeImage")]
        private Image background;

        /// <summary>
        /// RemainTimeChore switches this among the "Days", "Hours" and "Mins" states; it is hidden
        /// when no countdown runs.
        /// </summary>
        [SceneObject("./RemainTimeGroup")]
        private StateSelector_V3 reaminTimeSelector;

        /// <summary>
        /// In the days, hours and minutes branches of RemainTimeChore, the label's current text is
        /// passed as the format pattern for the countdown number.
        /// </summary>
        [SceneObject("./Text_RemainTime")]
        private Text remainTimeText;

        [SceneObject("./Text_Title")]
        private Text titleText;

        [SceneObject("./Text_Comment")]
        private Text commentText;

        /// <summary>
        /// Set to "Empty" only when an every-day stage group has no end time.
        /// </summary>
        [SceneObject("./ProgressState")]
        private StateSelector_V3 pregressSelector;

        [SceneObject("./StartButton")]
        private Button startButton;

        /// <summary>
        /// Sits on the same object as startButton and toggles between the new-mark on and off
        /// states.
        /// </summary>
        [SceneObject("./StartButton")]
        private StatusSelector startButtonSelector;

        [SceneObject("./EventImage")]
        private Image eventImage;

        // Members
        private Chore remainTimeChore;

        /// <summary>
        /// After SetData at most one of these is non-null; OnClick and OnHandle pick their path by
        /// which one is set.
        /// </summary>
        private EventModeScrollData eventModeScrollData;
        private EventNewsScrollData eventNewsScrollData;


        protected override void Awake()
        {
            base.Awake();
            // Registered once per instance, so reusing the item through SetData does not stack
            // listeners.
            startButton.onClick.AddListener(OnClick);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Stops the countdown so that it no longer touches this item's components after
            // destruction.
            if (remainTimeChore != null) remainTimeChore.Cancel();
        }

        protected override void OnDisable()
        {
            // Stops the countdown while the item is inactive; the next SetData starts a new one.
            if (remainTimeChore != null) remainTimeChore.Cancel();
        }

        [Handler]
        private void OnHandle(SetEventQuestReddotCall msg)
        {
            // Only news items react; event-mode items ignore this message.
            if (eventNewsScrollData != null)
            {
                var query = new ReddotQuery
                {
                    EventName = eventNewsScrollData.EventNewsItem.LinkTarget
                };
                // The result is stored back on the scroll data, so a later SetData with the same
                // data shows the refreshed mark.
                eventNewsScrollData.IsNewMark = query.Query();
                startButtonSelector.Set(eventNewsScrollData.IsNewMark ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
            }
        }

        public override void SetData(IScrollItemData scrollData)
        {
            // Both fields are cleared first so no value from a previous use survives; data of any
            // other type leaves both null and the visuals unchanged.
            eventModeScrollData = null;
            eventNewsScrollData = null;

            if (scrollData is EventModeScrollData)
                SetData(scrollData as EventModeScrollData);
            else if (scrollData is EventNewsScrollData)
                SetData(scrollData as EventNewsScrollData);
        }

        private void SetData(EventModeScrollData eventModeScrollData)
        {
            this.eventModeScrollData = eventModeScrollData;
            // Cancels the previous countdown and re-enables the button and label, because a
            // finished countdown turns both off.
            if (remainTimeChore != null) remainTimeChore.Cancel();
            startButton.interactable = true;
            remainTimeText.SetActive(true);

            EventModeStageGroupData stageGroupData = eventModeScrollData.StageGroupData;

            // Only available groups get a Completed or Progress state; otherwise a warning is
            // logged and the selector keeps its previous state.
            if (stageGroupData.IsAvailable(DateTime.UtcNow))
            {
                var query = new EventModeSceneModule.GetComplete
                {
                    EventScrollData = eventModeScrollData,
                };

                if (query.Query()) selector.Set("Completed");
                else selector.Set("Progress");
            }
            else
            {
                Debug.LogWarning("(!IsVisible && !IsAvailable)인 데이터가 스크롤아이템에 들어왔습니다.");
            }

            FontManager.CheckDefaultFont(titleText).text = eventModeScrollData.EventNewsItem.Title;
            FontManager.CheckDefaultFont(commentText).text = eventModeScrollData.EventNewsItem.Content;
            SetDeco(eventModeScrollData);
            SetBackground(eventModeScrollData);

            SetDateText(startDateText, stageGroupData.StartTime);
            SetDateText(endDateText, stageGroupData.EndTime);

            // Fewer than seven days means the group runs only on certain weekdays. The date labels
            // written just above are then replaced by weekday lists, and no countdown runs. For
            // example, {Saturday, Sunday} has a count of 2, so both labels list those two day
            // names, each in its own highlight colour.
            if (stageGroupData.AvailableDayOfWeekSet.Count < 7)
            {
                reaminTimeSelector.SetActive(false);
                SetDateText(startDateText, stageGroupData.AvailableDayOfWeekSet, "#ffa200");
                SetDateText(endDateText, stageGroupData.AvailableDayOfWeekSet, "#22ebff");
            }
            else
            {
                // A null end time means the group has no end, so the remaining-time group is
                // hidden and progress is shown as "Empty".
                var endTimeNullable = stageGroupData.EndTime;
                if (endTimeNullable.HasValue)
                {
                    reaminTimeSelector.SetActive(true);
                    remainTimeChore = Chore.Execute(RemainTimeChore(endTimeNullable.Value));
                }
                else
                {
                    reaminTimeSelector.SetActive(false);
                    pregressSelector.Set("Empty");
                }
            }

            startButtonSelector.Set(eventModeScrollData.IsNewMark ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
        }

        private void SetData(EventNewsScrollData eventNewsScrollData)
        {
            this.eventNewsScrollData = eventNewsScrollData;
            if (remainTimeChore != null) remainTimeChore.Cancel();
            startButton.interactable = true;
            remainTimeText.SetActive(true);

            EventNewsItem item = eventNewsScrollData.EventNewsItem;
            DateTime startTime = item.StartTime.ToDateTime(Timezone.UTC);
            DateTime endTime = item.EndTime.ToDateTime(Timezone.UTC);

            // The window includes the start and excludes the end. If the end equals now, the item
            // shows "Preparing", as it does before the start.
            if (startTime <= DateTime.UtcNow && DateTime.UtcNow < endTime)
            {
                var query = new EventModeSceneModule.GetComplete
                {
                    EventScrollData = eventNewsScrollData,
                };

                if (query.Query()) selector.Set("Completed");
                else selector.Set("Progress");
            }
            else
            {
                selector.Set("Preparing");
            }

            FontManager.CheckDefaultFont(titleText).text = item.Title;
            FontManager.CheckDefaultFont(commentText).text = item.Content;
            SetDeco(eventNewsScrollData);
            SetBackground(eventNewsScrollData);

            SetDateText(startDateText, startTime);
            SetDateText(endDateText, endTime);

            // The countdown starts even when the window is over; its first pass then sees no
            // remaining time, disables the button and hides the label.
            reaminTimeSelector.SetActive(true);
            remainTimeChore = Chore.Execute(RemainTimeChore(endTime));

            startButtonSelector.Set(eventNewsScrollData.IsNewMark ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
        }

        /// <summary>
        /// Decoration priority: a downloaded texture, then the bundle path from the decoration
        /// data, otherwise hidden. Without a decoration entry for LinkTarget the image is always
        /// hidden.
        /// </summary>
        private void SetDeco(EventScrollData eventScrollData)
        {
            if (!EventModeDataRepository.ContainsDecorationData(eventScrollData.EventNewsItem.LinkTarget))
            {
                eventImage.SetActive(false);
                return;
            }

            EventModeDecorationData decoData = EventModeDataRepository.GetDecorationData(eventScrollData.EventNewsItem.LinkTarget);
            Texture2D decoTexture = eventScrollData.DecoIamgeTexture;

            if (decoTexture != null)
            {
                // A pivot of Vector2.one places the sprite's pivot at its top-right corner.
                Sprite decoSprite = Sprite.Create(decoTexture, Rect.MinMaxRect(0, 0, decoTexture.width, decoTexture.height), Vector2.one);
                decoSprite.name = $"<web>{eventScrollData.EventNewsItem.LinkTarget}_Deco";
                decoSprite.hideFlags = HideFlags.HideAndDontSave;
                eventImage.SetActive(true);
                eventImage.sprite = decoSprite;
                // Native size is applied before scaling, so Scale multiplies the texture's pixel
                // size; a 200x100 texture with Scale 1.5 appears 300x150.
                eventImage.SetNativeSize();
                eventImage.transform.localPosition = decoData.Offset;
                eventImage.transform.localScale = Vector3.one * decoData.Scale;
            }
            else if (decoData.ImagePath.IsNullOrEmpty())
            {
                eventImage.SetActive(false);
            }
            else
            {
                eventImage.SetActive(true);
                eventImage.sprite = BundleResources.Load<Sprite>(decoData.ImagePath);
                eventImage.SetNativeSize();
                eventImage.transform.localPosition = decoData.Offset;
                eventImage.transform.localScale = Vector3.one * decoData.Scale;
            }
        }

        private void SetBackground(EventScrollData eventScrollData)
        {
            Texture2D coverImageTexture = eventScrollData.CoverImageTexture;
            if (coverImageTexture != null)
            {
                // A downloaded cover fades in from transparent to white over 0.1 seconds; the
                // fallback branches set no colour.
                background.color = new Color(0, 0, 0, 0);
                background.DOColor(Color.white, 0.1f);
                var sprite = Sprite.Create(coverImageTexture, Rect.MinMaxRect(0, 0, coverImageTexture.width, coverImageTexture.height), Vector2.one * 0.5f);
                sprite.name = $"<web>{eventScrollData.EventNewsItem.LinkTarget}";
                sprite.hideFlags = HideFlags.HideAndDontSave;
                background.sprite = sprite;
            }
            else if (!eventScrollData.DefaultCoverImagePath.IsNullOrEmpty())
            {
                // The default cover is loaded from the "character" bundle.
                background.sprite = AssetBundleManager.LoadCardAsset<Sprite>(eventScrollData.DefaultCoverImagePath, "character");
            }
            else
            {
                background.sprite = null;
            }
        }

        /// <summary>
        /// The value is treated as UTC and shown in device local time, followed by the whole-hour
        /// offset. For example, 15:00 UTC on a UTC+9 device becomes 00:00 on the next day; "hh"
        /// gives "12", "tt" gives the AM designator, and the suffix is " (UTC +9)". Offsets of -5
        /// and 0 print as "-5" and "+0". Because only .Hours is read, a +5:30 offset prints "+5".
        /// </summary>
        private void SetDateText(TextTranslator text, DateTime? dateTime)
        {
            if (dateTime.HasValue)
            {
                text.SetActive(true);
                var utcTime = dateTime.Value;
                var localTime = utcTime.ToLocalTime();
                var offSetTime = (localTime - utcTime).Hours;
                var offSetStr = offSetTime < 0 ? offSetTime.ToString() : ("+" + offSetTime);
                var localTimeStr = localTime.ToString("hh");
                var localTimeEndStr = localTime.ToString("tt");
                text.SetStringFormatArgs(localTime.Month, localTime.Day, localTimeStr, localTimeEndStr);
                text.ApplyTranslate();
                // The UTC suffix is added after ApplyTranslate so the translation does not
                // overwrite it.
                text.text = text.text + string.Format(" (UTC {0})", offSetStr);
            }
            else
            {
                text.SetActive(false);
            }
        }

        private void SetDateText(TextTranslator text, IEnumerable<DayOfWeek> dayOfWeekSet, string highlightColor)
        {
            // Weekday names come from the culture of the target language; DayNames is indexed by
            // DayOfWeek, where Sunday is 0.
            var cultureInfo = new System.Globalization.CultureInfo(LocalizationDataRepository.TargetLanguage.ToLocaleCode());

            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("<Color={0}>", highlightColor);
            foreach (var dayofweek in dayOfWeekSet)
            {
                var dayName = cultureInfo.DateTimeFormat.DayNames[(int)dayofweek];
                builder.Append(dayName);
                builder.Append(", ");
            }
            // Drops the trailing ", " left by the loop.
            builder.Remove(builder.Length - 2, 2);
            builder.Append("</Color>");

            {
                var availableDayOfWeekString = LocalizationDataRepository.TranslateText("Text/EventMode/AvailableDayOfWeek");
                // If the translated template is missing, the raw colored list is shown; otherwise
                // the list fills {0}.
                if (availableDayOfWeekString.IsNullOrEmpty())
                {
                    text.text = builder.ToString();
                }
                else
                {
                    text.text = string.Format(availableDayOfWeekString, builder.ToString());
                }
            }
        }

        /// <summary>
        /// On each pass the coroutine shows the largest nonzero unit and then waits one such unit
        /// before recomputing. For example, 2 days 5 hours shows "Days" with 2 and waits 24 hours;
        /// then 1 day 5 hours shows 1 and waits again; then 5 hours switches to "Hours".
        /// </summary>
        private IEnumerator RemainTimeChore(DateTime endTime)
        {
            while (true)
            {
                var remainTime = endTime - DateTime.UtcNow;
                // Once the end is reached, the button is disabled, the label is hidden and the
                // coroutine ends.
                if (remainTime.Ticks <= 0L)
                {
                    startButton.interactable = false;
                    remainTimeText.SetActive(false);
                    yield break;
                }

                if (remainTime.Days > 0)
                {
                    reaminTimeSelector.Set("Days");
                    FontManager.CheckDefaultFont(remainTimeText).text = string.Format(remainTimeText.text, remainTime.Days);
                    yield return WaitFor.Seconds(60 * 60 * 24); continue;
                }

                if (remainTime.Hours > 0)
                {
                    reaminTimeSelector.Set("Hours");
                    FontManager.CheckDefaultFont(remainTimeText).text = string.Format(remainTimeText.text, remainTime.Hours);
                    yield return WaitFor.Seconds(60 * 60); continue;
                }

                if (remainTime.Minutes > 0)
                {
                    reaminTimeSelector.Set("Mins");
                    FontManager.CheckDefaultFont(remainTimeText).text = string.Format(remainTimeText.text, remainTime.Minutes);
                    yield return WaitFor.Seconds(60); continue;
                }

                // Under one minute the label shows the raw seconds every second; the selector
                // state is left unchanged.
                remainTimeText.text = remainTime.Seconds + "";
                yield return WaitFor.Seconds(1); continue;
            }
        }

        private void OnClick()
        {
            // Copying into locals makes the closure keep the data present at click time, even if
            // the item is later reused with other data.
            var eventModeScrollData = this.eventModeScrollData;
            var eventNewsScrollData = this.eventNewsScrollData;
            Action addAction = () =>
            {
                if (eventModeScrollData != null)
                {
                    var msg = new SelectEventMode {
                        StageGroupId = eventModeScrollData.StageGroupData.Id,
                        CoverImageTexture = eventModeScrollData.CoverImageTexture,
                        IsDailyStage = eventModeScrollData.IsDailyStage,
                    };

                    msg.Dispatch();
                }
                else if (eventNewsScrollData != null)
                {
                    var msg = new SelectEventNews
                    {
                        EventNewsItem = eventNewsScrollData.EventNewsItem,
                        CoverImageTexture = eventNewsScrollData.CoverImageTexture,
                    };
                    msg.Dispatch();
                }
            };

            // The selection is dispatched now, and the same action is then handed to a "Popup"
            // history entry.
            addAction();

            new AddHistory
            {
                Name = "Popup",
                Action = addAction
            }.Dispatch();

            SoundModule.PlayUISound(UISound.Confirm, startButton.gameObject);
        }
    }
}
