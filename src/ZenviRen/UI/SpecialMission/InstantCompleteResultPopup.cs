/*
 * Shows the rewards from instantly completing a special-mission stage and offers buttons to spend
 * more instant-complete tickets on the same stage. Awake wires the background, confirm and two
 * ticket buttons once. Initialize then sets the stage title, works out the two ticket counts from
 * the current balance, locks input and fills the scroll list. On the first call it opens the
 * popup, and the open animation's completion starts PlayChore. Later calls start PlayChore
 * directly. PlayChore plays each reward item in order, then unlocks input according to the shared
 * money and count fields.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using static ZenviRen.MoneyModule;
using ZenviRen.Sound;
using static ZenviRen.UI.SpecialMission.InstantCompleteModule;
using ZenviRen.UI.StateSelector;
using static ZenviRen.UI.UserProfile;
using EvtaRel;
using DG.Tweening;
using Melvezo;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.SpecialMission
{
    public partial class InstantCompleteResultPopup_new : BasePopup
    {
        /// <summary>
        /// Receives button2Count as its format argument in SetButtonText, and its translated result
        /// is copied into button2DisableText.
        /// </summary>
        [SerializeField] private TextTranslator button2Text;
        [SerializeField] private TextTranslator stageText;
        #region Variables

        /// <summary>
        /// Seconds waited after scrolling to an item and before playing it.
        /// </summary>
        [SerializeField]
        private float moveDelay;
        /// <summary>
        /// Seconds waited after an item plays and before moving on to the next one.
        /// </summary>
        [SerializeField]
        private float playDelay;

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;
        [SceneObject("./StageTitleGroup")]
        private StateSelector_V3 selector;
        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;
        [SceneObject("./InstantCompleteButton")]
        private Button button1;
        [SceneObject("./InstantCompleteButton/Text")]
        private Text button1Text;
        [SceneObject("./InstantCompleteButton/TextDisable")]
        private Text button1DisableText;
        [SceneObject("./InstantCompleteButton/CostText")]
        private Text button1CostText;
        [SceneObject("./InstantCompleteButton (1)")]
        private Button button2;
        [SceneObject("./InstantCompleteButton (1)/TextDisable")]
        private Text button2DisableText;
        [SceneObject("./InstantCompleteButton (1)/CostText")]
        private Text button2CostText;
        [SceneObject("./ConfirmButton")]
        private Button confirmButton;

        /// <summary>
        /// Ticket balance read in SetButtonText, set to 0 when the query fails. PlayChore compares
        /// it with both counts to decide which buttons are interactable.
        /// </summary>
        int money;
        int button1Count;
        int button2Count;
        int stageID;
        /// <summary>
        /// False until the first Initialize. It chooses between Open, whose animation then runs
        /// PlayChore, and running PlayChore directly.
        /// </summary>
        bool initialzie;
        #endregion

        /// <summary>
        /// 一些初始化
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Background tap and confirm both switch the info state back to Sub before closing,
            // undoing the Sub_TitleOnly state set on first Initialize.
            this.bgTrigger.AddListener(() =>
            {
                new ChangeInfoState() { State = InfoState.Sub }.Dispatch();
                Close();
            });

            // Each ticket button locks all input before dispatching. The count is read from the
            // field at click time, so it reflects the latest SetButtonText, and input stays locked
            // until PlayChore finishes.
            this.button1.onClick.AddListener(() =>
            {
                DisableButton();
                new UseInstantTicket() { StageID = stageID, Count = button1Count }.Dispatch();
                SoundModule.PlayUISound(UISound.Click, this.button1.gameObject);
            });
            this.button2.onClick.AddListener(() =>
            {
                DisableButton();
                new UseInstantTicket() { StageID = stageID, Count = button2Count }.Dispatch();
                SoundModule.PlayUISound(UISound.Click, this.button2.gameObject);
            });
            this.confirmButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, this.confirmButton.gameObject);
                new ChangeInfoState() { State = InfoState.Sub }.Dispatch();
                Close();
            });

            // Runs in Awake so the scroll rect is ready before Initialize calls SetData.
            this.scrollRect.Init();
        }

        /// <summary>
        /// 用於介面重置
        /// </summary>
        /// <param name="stageID"></param>
        /// <param name="rewardList"></param>
        public void Initialize(int stageID, List<IEnumerable<MailRewardData>> rewardList)
        {
            // Kept for the ticket button handlers, which send it with UseInstantTicket.
            this.stageID = stageID;

            var difficulty = SpecialMissionDataManager.GetStageDifficultyByID(stageID);
            var stageNumber = SpecialMissionDataManager.GetChapterNumberByID(stageID);
            var stageOrder = SpecialMissionDataManager.GetStageOrderByID(stageID);

            selector.Set(difficulty.ToString());
            stageText.SetStringFormatArgs(stageNumber, stageOrder);
            stageText.ApplyTranslate();

            // Counts and labels are refreshed, then every button is made non-interactable until
            // the reward playback in PlayChore completes.
            SetButtonText();
            DisableButton();

            // 設定道具列表
            var dataList = new List<IScrollItemData>();
            // Each reward group becomes one scroll entry whose Index is its position in
            // rewardList.
            for (var i = 0; i < rewardList.Count; i++)
            {
                dataList.Add(
                    new InstantCompleteScrollData()
                    {
                        Index = i,
                        RewardDataList = rewardList[i].ToList()
                    });
            }
            scrollRect.SetData(dataList);

            if (!initialzie)
            {
                Open();
                new ChangeInfoState()
                {
                    State = InfoState.Sub_TitleOnly
                }.Dispatch();
                initialzie = true;
            }
            else
            {
                Chore.Execute(PlayChore());
            }
        }
        void SetButtonText()
        {
            GetMoneyQuery query;
            money = (query = new GetMoneyQuery(MoneyType.InstantCompleteTicket.RawValue)).Query() ? query.Money : 0;

            // Tiers by balance: 12 gives 5 and 10, 7 gives 1 and 5, 3 gives 1 and 3, and 1 gives 1
            // and 0. A balance of 0 also gives 1 and 0, but button1 is then hidden.
            if (money >= 10)
            {
                button1Count = 5;
                button2Count = 10;
            }
            else if (money >= 5)
            {
                button1Count = 1;
                button2Count = 5;
            }
            else if (money >= 2)
            {
                button1Count = 1;
                button2Count = money;
            }
            else
            {
                button1Count = 1;
                button2Count = 0;
            }

            //按鈕1文字
            FontManager.CheckDefaultFont(this.button1CostText).text = string.Format("{0}/{1}", button1Count, money);

            // When a second option exists, the first label is formatted with its count. Otherwise
            // a key without arguments is used.
            if (button2Count != 0)
            {
                this.button1Text.SetTextTranslator("Text/_workbench_ys37003_3/Canvas/InstantCompleteResultPopup/Frame/ButtonGroup/InstantCompleteButton/Button/Text/DA1664D1", button1Count);
                this.button1DisableText.SetTextTranslator("Text/_workbench_ys37003_3/Canvas/InstantCompleteResultPopup/Frame/ButtonGroup/InstantCompleteButton/Button/Text/DA1664D1", button1Count);
            }
            else
            {
                this.button1Text.SetTextTranslator("Text/_workbench_ys37003_3/Canvas/Text/9F40707D");
                this.button1DisableText.SetTextTranslator("Text/_workbench_ys37003_3/Canvas/Text/9F40707D");
            }

            //跳過按鈕
            this.confirmButton.SetActive(this.money == 0);
            this.button1.SetActive(this.money > 0);

            //按鈕2文字
            this.button2.SetActive(button2Count > 0);
            FontManager.CheckDefaultFont(this.button2CostText).text = string.Format("{0}/{1}", button2Count, money);
            this.button2Text.SetStringFormatArgs(button2Count);
            this.button2Text.ApplyTranslate();
            FontManager.CheckDefaultFont(this.button2DisableText).text = this.button2Text.text;
        }

        /// <summary>
        /// Turns off the background trigger and all three buttons, and locks both scene changes and
        /// popup closing through the back button. PlayChore reverses each of these at its end.
        /// </summary>
        void DisableButton()
        {
            bgTrigger.SetTriggerActive(false);
            confirmButton.interactable = false;
            button1.interactable = false;
            button2.interactable = false;

            new UIHistoryModule.SetBackButton()
            {
                LockSceneTranslate = true,
                LockPopupClose = true
            }.Dispatch();

        }

        IEnumerator PlayChore()
        {
            // Waits until the popup is displaying and then one more frame before reading the item
            // list.
            yield return WaitFor.OnDisplaying();
            yield return null;

            var scrollList = scrollRect.GetItemList();
            // Items are ordered by their parent object's name parsed as an integer, so a
            // non-numeric parent name makes int.Parse throw.
            scrollList.Sort((a, b) => int.Parse(a.transform.parent.name).CompareTo(int.Parse(b.transform.parent.name)));

            for (int i = 0; i < scrollList.Count; i++)
            {
                // The first two items play without scrolling. From the third item on, the list
                // scrolls to each one first.
                if (i >= 2)
                    this.scrollRect.MoveToItem(i);
                yield return WaitFor.Seconds(moveDelay);

                var item = scrollList[i] as InstantCompleteScrollItem;
                // A lone item is switched to its single layout before it plays.
                if (scrollList.Count == 1)
                    item.SetSingle();
                item.Play();

                // The level-up query runs after every item, so the level-up message is dispatched
                // for each item while the query returns true.
                if (new IsLevelUp().Query())
                    new LevelUpPopupMessage().Dispatch();
                yield return WaitFor.Seconds(playDelay);
            }

            this.bgTrigger.SetTriggerActive(true);
            this.confirmButton.interactable = true;
            // A button is interactable only when the balance covers its count. For example, a
            // balance of 3 with counts 1 and 3 enables both. The cost texts turn red for a button
            // that is not affordable.
            this.button1.interactable = this.money >= button1Count;
            this.button2.interactable = this.money >= button2Count;

            this.button1CostText.color = this.button1.interactable ? Color.white : Color.red;
            this.button2CostText.color = this.button2.interactable ? Color.white : Color.red;

            new UIHistoryModule.SetBackButton()
            {
                LockSceneTranslate = false,
                LockPopupClose = false
            }.Dispatch();
        }

        /// <summary>
        /// Appends the base open animation and starts PlayChore when it completes. This is how the
        /// first Initialize call begins reward playback.
        /// </summary>
        public override Tween GetOpenSequence()
        {
            Sequence sequence = DOTween.Sequence();
            //動畫出來
            sequence.Append(base.GetOpenSequence());

            sequence.OnComplete(() =>
            {
                Chore.Execute(PlayChore());
            });

            return sequence;
        }
    }

    /// <summary>
    /// One scroll entry per reward group. Index matches the group's position in the list passed to
    /// Initialize.
    /// </summary>
    public class InstantCompleteScrollData : IScrollItemData
    {
        public int Index;
        private List<MailRewardData> rewardDataList;
        public List<MailRewardData> RewardDataList
        {
            get { return rewardDataList; }
            set { rewardDataList = value; }
        }
    }

}
