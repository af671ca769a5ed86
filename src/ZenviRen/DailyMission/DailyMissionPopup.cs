/*
 * Shows the daily mission list. A Show message sorts the missions into display groups, filters out
 * disabled or unavailable ones, and fills the scroll view. A Hide message closes the popup. The
 * static IsShowing flag follows the open and close callbacks.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.UnlockMessage;
using Melvezo;
using IxmeZa;
using ZenviRen.UI;
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.Sound.SoundModule;

namespace ZenviRen.DailyMission
{
    public class DailyMissionPopup : BasePopup
    {
        [SerializeField] private GameObject noData;
        [SceneObject("./Background")] BackgroundTrigger bgTrigger;
        [SceneObject("./ScrollRect")] MVScrollRect scrollRect;
        [SceneObject("./CloseButton")] Button closeButton;

        public static bool IsShowing { get; private set; }

        protected override void Awake()
        {
            // The popup starts inactive and is activated by the Show handler.
            gameObject.SetActive(false);
            base.Awake();

            bgTrigger.AddListener(() =>
            {
                Close();
                Sound.SoundModule.PlayUISound(Sound.UISound.Cancel, bgTrigger);
            });

            closeButton.onClick.AddListener(() =>
            {
                Close();
                Sound.SoundModule.PlayUISound(Sound.UISound.Cancel, closeButton);
            });

            scrollRect.Init();

            // IsShowing follows these callbacks, not the game object's active state.
            OnOpen = () => { IsShowing = true; };
            OnClose = () => { IsShowing = false; };
        }

        [Handler]
        void OnHandler(Show msg)
        {
            gameObject.SetActive(true);
            // On a refresh, the scroll view is reset before new data replaces the list.
            if (msg.IsRefresh)
                scrollRect.Init();

            var completedList = new List<DailyMissionItem>();
            var progressList = new List<DailyMissionItem>();
            var notCountList = new List<DailyMissionItem>();
            var achievementList = new List<DailyMissionItem>();

            // Within each group, items keep the dictionary's enumeration order.
            var tempQueue = new Queue<DailyMissionItem>(msg.DailyMissions.Values);
            while (tempQueue.Count > 0)
            {
                var item = tempQueue.Dequeue();
                // Branch order matters: a rewarded item goes to the last group even at full count.
                // Unrewarded items at 5 of 5 go to completed, 2 of 5 to progress, and 0 of 5 to
                // not counted.
                if (item.IsDone)
                {
                    achievementList.Add(item);
                }
                else if (item.CurrentCount >= item.Data.ObjectiveCount)
                {
                    completedList.Add(item);
                }
                else if (item.CurrentCount == 0)
                {
                    notCountList.Add(item);
                }
                else
                {
                    progressList.Add(item);
                }
            }

            // Display order is claimable, in progress, not started, then rewarded.
            var totalList = new List<DailyMissionItem>();
            totalList.AddRange(completedList);
            totalList.AddRange(progressList);
            totalList.AddRange(notCountList);
            totalList.AddRange(achievementList);

            totalList.RemoveAll(data =>
            {
                if (data.IsDisable)
                    return true;

                var moveTo = data.Data.MoveTo;
                // As in the controller, an item is removed only when the query succeeds and
                // reports the MoveTo state unavailable.
                var availableQuery = new IsAvailableProgressQuery(moveTo, false);
                if (availableQuery.Query(null))
                    if (false == availableQuery.IsAvailable)
                        return true;

                // The feature is looked up by the state's name, and only Disable removes the item.
                var featureOption = FeatureMatrix.Get(moveTo.ToString());
                return featureOption == FeatureOption.Disable;
            });

            var scrollData = new List<IScrollItemData>();
            foreach (var each in totalList)
            {
                scrollData.Add(each);
            }

            scrollRect.SetData(scrollData);
            // The empty view shows when there are no missions or when every one was filtered out.
            noData.SetActive(totalList.Count == 0);

            // A refresh only replaces the list; Open is called only on a first show.
            if (msg.IsRefresh)
                return;

            Open();
        }

        [Handler]
        void OnHandler(Hide msg)
        {
            Close();
        }

        public class Show : MessageBase
        {
            public Dictionary<string, DailyMissionItem> DailyMissions;
            public bool IsRefresh;
        }

        public class Hide : MessageBase
        {
        }
    }
}
