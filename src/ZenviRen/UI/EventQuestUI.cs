/*
 * Shows one event's quest panel and drives it by messages. Initialize shows the panel and
 * registers back navigation. It also fills the cover, the date range, the title and description,
 * overall progress, the total-reward state and the quest rows. Update refreshes progress, the
 * claim button and the rows from new quest data, keeping the stored event and the reward-received
 * flag. The receive button sends a ReceiveReward request, and a successful reply marks the reward
 * as taken. Quest rows come from a pool that grows by cloning a sample item.
 */
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI.StateSelector;
using Melvezo;
using DG.Tweening;
using SilvervineServerEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    public class EventQuestUI : MVUIPartBehaviour
    {
        /// <summary>
        /// Payload for opening the panel; IsReceive tells whether the total reward was already
        /// claimed.
        /// </summary>
        public class Initialize : MessageBase
        {
            public Texture2D CoverImage;
            public EventNewsItem EventNewsData { get; set; }
            public List<ProductData> RewardData { get; set; }
            public List<EventQuestScrollData> ScrollDataList { get; set; }
            public bool IsReceive { get; set; }
        }

        /// <summary>
        /// Carries only fresh quest rows, so the event, the cover and the reward icon stay as
        /// Initialize left them.
        /// </summary>
        public class Update : MessageBase
        {
            public List<EventQuestScrollData> ScrollDataList { get; set; }
        }

        /// <summary>
        /// Request sent by the receive button; its reply is handled by the ReplyHandler below.
        /// </summary>
        public class ReceiveReward : SuccessRequestBase
        {
            public EventNewsItem EventNewsData;
        }

        [SceneObject("./Background")]
        private Image background;
        [SceneObject("./Text_Date")]
        private Text dateText;
        [SceneObject("./Text_Title")]
        private Text titleText;
        [SceneObject("./Text_Comment")]
        private Text commentText;
        [SceneObject("./ProgressGroup")]
        private StateSelector_V3 totalRewardSelector;
        /// <summary>
        /// progressSelector and progressBar are two components on the same GaugeBar object, one for
        /// visual state and one for the fill value.
        /// </summary>
        [SceneObject("./GaugeBar")]
        private StatusSelector progressSelector;
        [SceneObject("./GaugeBar")]
        private MVProgressBar progressBar;
        [SceneObject("./Text_Progress")]
        private Text detailProgressText;
        [SceneObject("./RewardIcon")]
        private RewardIcon rewardIcon;
        [SceneObject("./Text_RewardPrice")]
        private Text rewardCountText;
        [SceneObject("./Button_ReceiveReward")]
        private Button receiveButton;
        /// <summary>
        /// Same object as receiveButton; this selector controls only the button's look, while
        /// interactable controls clicks.
        /// </summary>
        [SceneObject("./Button_ReceiveReward")]
        private StatusSelector receiveButtonSelector;
        [SceneObject("./ScrollRect")]
        private ScrollRect scrollRect;

        /// <summary>
        /// Template cloned under scrollRect.content whenever more rows are needed than the pool
        /// holds.
        /// </summary>
        [SerializeField]
        private EventQuestScrollItem eventQuestItemSample;

        private EventNewsItem eventNewsData;
        private List<EventQuestScrollData> scrollDataList;
        /// <summary>
        /// Row pool kept across Initialize and Update calls, so rows are reused rather than
        /// destroyed.
        /// </summary>
        private List<EventQuestScrollItem> scrollItemList = new List<EventQuestScrollItem>();
        /// <summary>
        /// Set from Initialize and by a successful claim reply; Update reads it so a claimed reward
        /// stays disabled.
        /// </summary>
        private bool isRewardReceived;


        protected override void Awake()
        {
            base.Awake();
            receiveButton.onClick.AddListener(OnReceiveButtonClick);
            // The panel starts hidden and appears only when an Initialize message arrives.
            gameObject.SetActive(false);
        }

        [Handler]
        private void Handler(Initialize msg)
        {
            gameObject.SetActive(true);
            new UIHistoryModule.PushHistory
            {
                // Back navigation hides the panel and pops the state history, matching the history
                // entry pushed here.
                OnBack = delegate
                {
                    gameObject.SetActive(false);
                    new MVStateModule.PopHistory().Dispatch();
                }
            }.Dispatch();
            eventNewsData = msg.EventNewsData;
            scrollDataList = msg.ScrollDataList;
            Texture2D texture = msg.CoverImage;
            if (texture != null)
            {
                // Starts fully transparent and tweens to white over 0.1 seconds, so the cover
                // fades in.
                background.color = new Color(0f, 0f, 0f, 0f);
                background.DOColor(Color.white, 0.1f);
                Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.one * 0.5f);
                sprite.name = "<web>" + msg.EventNewsData.LinkTarget;
                // HideAndDontSave keeps this runtime-created sprite out of the hierarchy and out
                // of saved scenes.
                sprite.hideFlags = HideFlags.HideAndDontSave;
                background.sprite = sprite;
            }

            DateTime endTime = eventNewsData.EndTime.ToDateTime(Timezone.UTC);
            DateTime localTime = endTime.ToLocalTime();
            // The local-minus-UTC difference gives the offset shown in the label. For UTC+9 it
            // yields "+9", for UTC-5 "-5" and for UTC "+0". Only whole hours are used, so a +5:30
            // zone shows "+5".
            TimeSpan timeSpan = localTime - endTime;
            int hours = timeSpan.Hours;
            string _gmtText = ((hours < 0) ? hours.ToString() : ("+" + hours));
            DateTime time = eventNewsData.StartTime.ToDateTime(Timezone.UTC);
            string startDate = time.ToLocalTime().ToString("yyyy.MM.dd hh:mm tt");
            string endDate = localTime.ToString("yyyy.MM.dd hh:mm tt");
            dateText.CheckDefaultFont().text = (string.Format("{0}  -  {1} (UTC {2})", startDate, endDate, _gmtText));

            // Events with no matching quest group data get empty title and description text.
            if (EventQuestDataRepository.EventQuestGroupDatas.ContainsKey(eventNewsData.LinkTarget))
            {
                EventQuestGroupData data = EventQuestDataRepository.EventQuestGroupDatas[eventNewsData.LinkTarget];
                titleText.CheckDefaultFont().text = LocalizationDataRepository.TranslateText(data.TitleKey);
                commentText.CheckDefaultFont().text = LocalizationDataRepository.TranslateText(data.DescKey);
            }
            else
            {
                titleText.CheckDefaultFont().text = (string.Empty);
                commentText.CheckDefaultFont().text = (string.Empty);
            }
            // Progress sums the counts of every objective in every row. For example, objectives at
            // 3/5 and 2/5 give 5/10: a bar value of 0.5 and the text "50%".
            int current = 0;
            int max = 0;
            foreach (EventQuestScrollData item in msg.ScrollDataList)
            {
                foreach (EventQuestObjectiveUIData objectiveData in item.ObjectiveDataList)
                {
                    current += (objectiveData.ProgressCount);
                    max += (objectiveData.MaxCount);
                }
            }

            progressBar.Value = ((float)current / (float)max);
            // FloorToInt rounds down, so 2 of 3 shows "66%".
            detailProgressText.text = (string.Format("{0}%", Mathf.FloorToInt((float)current / (float)max * 100f)));
            int receivedCount = msg.ScrollDataList.FindAll(data => data.IsReceive).Count;
            int count = msg.ScrollDataList.Count;
            // Both selectors switch to the completed state once every row reports IsReceive.
            progressSelector.Set((receivedCount >= count) ? "Upgradeable" : "Unupgradeable");
            totalRewardSelector.Set((receivedCount >= count) ? "AllEventQuestCompleted" : "AllEventQuestProgress");
            // Hides the whole total-reward group when the event has no reward products.
            totalRewardSelector.gameObject.SetActive(msg.RewardData.Any());

            isRewardReceived = msg.IsReceive;
            // Claiming needs every row received and the total reward not yet taken.
            bool canReceive = !msg.IsReceive && receivedCount >= count;
            if (canReceive)
            {
                receiveButtonSelector.Set("On");
            }
            receiveButton.interactable = (canReceive);
            foreach (ProductData reward in msg.RewardData)
            {
                rewardIcon.SetData(reward);
                rewardCountText.CheckDefaultFont().text = (reward.Count.ToString());
            }
            SetScrollItem();
            // Resets the scroll content so the list opens at its start.
            scrollRect.content.anchoredPosition = (Vector3.zero);
        }

        [Handler]
        private void Handler(Update msg)
        {
            // Same progress and selector logic as Initialize, repeated here for new data.
            scrollDataList = msg.ScrollDataList;
            int _receiveCount = 0;
            int _dataCount = 0;
            foreach (EventQuestScrollData scrollData in scrollDataList)
            {
                foreach (EventQuestObjectiveUIData item in scrollData.ObjectiveDataList)
                {
                    _receiveCount += (item.ProgressCount);
                    _dataCount += (item.MaxCount);
                }
            }

            progressBar.Value = ((float)_receiveCount / (float)_dataCount);
            detailProgressText.text = (string.Format("{0}%", Mathf.FloorToInt((float)_receiveCount / (float)_dataCount * 100f)));
            int count = scrollDataList.Count;
            int receivedCount = scrollDataList.FindAll(data => data.IsReceive).Count;
            totalRewardSelector.Set((receivedCount >= count) ? "AllEventQuestCompleted" : "AllEventQuestProgress");
            progressSelector.Set((receivedCount >= count) ? "Upgradeable" : "Unupgradeable");
            // An update re-evaluates the all-received condition and keeps a taken reward disabled.
            receiveButton.interactable = (!isRewardReceived && receivedCount >= count);
            SetScrollItem();
        }

        /// <summary>
        /// The button was disabled on click. On failure it stays disabled until an Update
        /// re-evaluates it.
        /// </summary>
        [ReplyHandler]
        private void Handler(ReceiveReward msg)
        {
            if (msg.Success)
            {
                isRewardReceived = true;
                receiveButton.interactable = (false);
            }
        }

        [Handler]
        private void Handler(ReddotMessage.SetEventQuestReddotCall msg)
        {
            // Ignores reddot calls that arrive before any Initialize has set the event.
            if (eventNewsData == null)
            {
                return;
            }

            EventNewsModule.ReddotQuery reddotQuery = new EventNewsModule.ReddotQuery();
            reddotQuery.EventName = eventNewsData.LinkTarget;
            // The query result alone decides the button's On/Off look; interactable is left
            // unchanged.
            bool query = reddotQuery.Query();
            receiveButtonSelector.Set(query ? "On" : "Off");
        }

        /// <summary>
        /// Matches the row pool to scrollDataList. With a pool of 5 and 3 rows, items 3 and 4 are
        /// hidden and items 0 to 2 are refilled. With a pool of 2 and 4 rows, items 0 and 1 are
        /// reused and two new ones are cloned and added.
        /// </summary>
        private void SetScrollItem()
        {
            int poolCount = scrollItemList.Count;
            for (int i = scrollDataList.Count; i < poolCount; i++)
            {
                scrollItemList[i].SetActive(false);
            }

            for (int j = 0; j < scrollDataList.Count; j++)
            {
                if (j < poolCount)
                {
                    scrollItemList[j].SetActive(true);
                    scrollItemList[j].SetData(scrollDataList[j]);
                    continue;
                }

                EventQuestScrollItem scrollItem = UnityEngine.Object.Instantiate(eventQuestItemSample, scrollRect.content);
                scrollItem.SetData(scrollDataList[j]);
                scrollItemList.Add(scrollItem);
            }
        }

        private void OnReceiveButtonClick()
        {
            // Disabled before sending, so repeated taps cannot send a second request while one is
            // pending.
            receiveButton.interactable = (false);
            ReceiveReward request = new ReceiveReward();
            request.EventNewsData = eventNewsData;
            request.Request(this);
            SoundModule.PlayUISound(UISound.Confirm, receiveButton.gameObject);
        }

        /// <summary>
        /// Does the same as the OnBack delegate: hides the panel and pops history.
        /// </summary>
        private void Close()
        {
            gameObject.SetActive(false);
            new MVStateModule.PopHistory().Dispatch();
        }
    }

    /// <summary>
    /// Plain row data for an event stage list: the stage definition, a card name, a clear count and
    /// whether the stage is a daily one.
    /// </summary>
    public class EventStageScrollData : IScrollItemData
    {
        public global::ZenviRen.Data.EventModeStageData StageData;

        public string CardName;

        public int ClearCount;

        public bool IsDailyStage;
    }
}
