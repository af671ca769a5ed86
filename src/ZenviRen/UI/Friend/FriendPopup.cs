/*
 * Shows the friend list popup with four tabs (friends, received, sent, recommended) and keeps it
 * in step with messages from the friend UI module. Changing a tab dispatches a list request, and
 * the resulting FriendList message fills the scroll view, the count text and the empty-state
 * placeholders, opening the popup if it is hidden. The search, add and refresh buttons only
 * dispatch messages, and a completed friend request switches the popup to the sent tab. The
 * received tab's red dot and the global friend indicator are recomputed on open and whenever the
 * reddot update message arrives.
 */
namespace ZenviRen.UI.Friend
{
    using System.Linq;
    using ZenviRen.Data;
    using ZenviRen.Localization;
    using ZenviRen.ReddotIndicator;
    using static ZenviRen.ReddotMessage;
    using ZenviRen.Sound;
    using static ZenviRen.UI.Modal.ModalModule;
    using DG.Tweening;
    using Melvezo;
    using UnityEngine;
    using UnityEngine.UI;

    public partial class FriendPopup : BasePopup
    {
        /// <summary>
        /// Filled with the friend count only while the friends tab is shown; other tabs leave its
        /// last value in place.
        /// </summary>
        [SerializeField] private TextTranslator countText;
        [SerializeField] private GameObject noFriends;
        [SerializeField] private GameObject noReceive;
        [SerializeField] private GameObject noSend;
        /// <summary>
        /// Maps a tab index to a list type and back, so its order must match the tab toggles; for
        /// example, index 2 requests the Send list, and a Send result selects index 2.
        /// </summary>
        private readonly FriendListType[] TAB_ORDER =
        {
            FriendListType.Friend,
            FriendListType.Received,
            FriendListType.Send,
            FriendListType.Recommend,
        };

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./Frame/TabUI")]
        private Tab.TabUI tabUI;

        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;

        [SceneObject("./SearchButton")]
        private Button searchButton;

        [SceneObject("./AddButton")]
        private Button addButton;

        [SceneObject("./RefreshButton")]
        private Button refreshButton;

        [SceneObject("./CloseButton")]
        private Button closeButton;

        protected override void Awake()
        {
            base.Awake();

            this.bgTrigger.AddListener(() =>
            {
                this.Close();
                SoundModule.PlayUISound(UISound.Cancel);
            });

            this.closeButton.onClick.AddListener(() =>
            {
                this.Close();
                SoundModule.PlayUISound(UISound.Cancel);
            });

            this.tabUI.onValueChange.AddListener(index =>
            {
                new FriendUIModule.RequestFriendList()
                {
                    FriendListType = this.TAB_ORDER[index],
                }.Dispatch();
            });

            this.searchButton.onClick.AddListener(() =>
            {
                new OpenFriendSearchPopup().Dispatch();
                SoundModule.PlayUISound(UISound.Click, this.searchButton.gameObject);
            });

            this.addButton.onClick.AddListener(() =>
            {
                new OpenFriendRequestPopup().Dispatch();
                SoundModule.PlayUISound(UISound.Click, this.addButton.gameObject);
            });

            this.refreshButton.onClick.AddListener(() =>
            {
                new FriendUIModule.RefreshList().Dispatch();
                SoundModule.PlayUISound(UISound.Click, this.refreshButton.gameObject);
            });

            this.scrollRect.Init();
        }

        /// <summary>
        /// Selects the friends tab, refreshes the red dots and dispatches a placement message with
        /// a fixed ID before showing the popup.
        /// </summary>
        public void Initialize()
        {
            this.tabUI.SetIndex(this.TAB_ORDER.FindIndex(FriendListType.Friend));
            this.UpdateIndicatorStatus();

            new ToyModule.CreateTapjoyPlacement
            {
                placementID = "EnterFrined",
            }.Dispatch();

            this.Open();
        }

        [Handler]
        private void OnHandler(FriendUIModule.FriendList msg)
        {
            // Selecting the tab from the message keeps the tab bar aligned with the list type that
            // was actually delivered, including results that no tab click triggered.
            this.tabUI.SetIndex(this.TAB_ORDER.FindIndex(msg.CurrentType));
            this.scrollRect.SetData(msg.FriendScrollDataList);
            
            // All three placeholders are hidden first, so one left over from a previous tab never
            // shows beside new data.
            this.noFriends.SetActive(false);
            this.noReceive.SetActive(false);
            this.noSend.SetActive(false);
            
            if (msg.CurrentType == FriendListType.Friend)
            {
                this.countText.SetStringFormatArgs(msg.FriendScrollDataList.Count);
                this.countText.ApplyTranslate();
            }

            if (msg.FriendScrollDataList.Count == 0)
            {
                // Recommend has no placeholder, so an empty recommendation list shows only an
                // empty scroll view.
                switch (msg.CurrentType)
                {
                    case FriendListType.Friend:
                        this.noFriends.SetActive(true);
                        break;

                    case FriendListType.Received:
                        this.noReceive.SetActive(true);
                        break;

                    case FriendListType.Send:
                        this.noSend.SetActive(true);
                        break;
                }
            }
            
            // A list result that arrives while the popup is hidden opens it, so the list can
            // appear by dispatching a request alone, without calling Initialize.
            if (!this.gameObject.activeSelf)
            {
                Open();
            }
        }

        [Handler]
        private void OnHandler(FriendUIModule.SendFriendRequestComplete msg)
        {
            // After a request is sent, the sent tab is selected so the new request is visible.
            this.tabUI.SetIndex(this.TAB_ORDER.FindIndex(FriendListType.Send));
        }

        [Handler]
        private void UpdateIndicatorStatus(FriendUIModule.UpdateFriendReddotIndicaotr msg)
        {
            this.UpdateIndicatorStatus();
        }

        /// <summary>
        /// Sets the received tab's mark and dispatches the global friend indicator state. If the
        /// query fails, the mark is left as it was and the indicator is dispatched as off. If the
        /// query succeeds with a pending request, the mark is set on and the indicator is
        /// dispatched on.
        /// </summary>
        private void UpdateIndicatorStatus()
        {
            var indicatorOn = false;
            var query = new HasFriendRequestQuery();
            if (query.Query())
            {
                var toggle = this.tabUI.GetToggleByIndex(this.TAB_ORDER.FindIndex(FriendListType.Received));
                toggle.GetComponent<StatusSelector>().Set(query.HasFriendRequest ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
                if (query.HasFriendRequest)
                {
                    indicatorOn = true;
                }
            }

            new UpdateIndicatorMessage
            {
                Type = IndicatorData.Friend,
                IsIndicate = indicatorOn,
            }.Dispatch();
        }
        
    }
}
