/*
 * Shows a popup listing mail rewards in rows of up to three. Initialize opens it, sets up the
 * close callbacks, deduplicates and sorts the rewards through MailParser, and runs the SetData
 * coroutine through Chore. It also sets the title from the reward key. SetData sizes the frame by
 * reward count and shows the count. It then waits a frame and splits the list into
 * MailRewardScrollData rows for the scroll rect. A card level-up message rebuilds those rows from
 * the stored list. Awake wires the background and confirm button to the shared close callback, and
 * closing blocks input while the close tween plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using EvtaRel;
using DG.Tweening;
using Melvezo;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    public class MailRewardPopup : BasePopup
    {
        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;

        [SceneObject("./RewardsContainer")]
        RectTransform rewardsContainer;

        [SceneObject("./MailNumber")]
        Text countText;

        [SceneObject("./TitleText")]
        Text titleText;

        [SceneObject("./ScrollRect")]
        MVScrollRect scrollRect;

        [SceneObject("./Viewport")]
        Image viewport;

        [SceneObject("./Button_Confirm")]
        Button confrimButton;

        [SceneObject("./CardPointUI")]
        CardPointUI cardPointUI;

        [TitleGroup("Frame Size")]
        [SerializeField] Vector2 small;
        [TitleGroup("Frame Size")]
        [SerializeField] Vector2 medium;
        [TitleGroup("Frame Size")]
        [SerializeField] Vector2 large;

        /// <summary>
        /// Filled by Initialize and run by both the background trigger and the confirm button: it
        /// holds Close alone when no callback is given, otherwise QuickClose followed by the
        /// caller's callback.
        /// </summary>
        Action closeCallBack;
        /// <summary>
        /// The deduplicated, sorted list stored by SetData, read again by the card level-up
        /// handler.
        /// </summary>
        List<MailRewardData> rewardDataList;

        /// <summary>
        /// On a card level-up message, rebuilds the rows from the stored list and re-initializes
        /// the scroll rect with them, in the same way SetData does.
        /// </summary>
        [Handler]
        void Handler(CardLevelUpModule.UpdateCardLevel msg)
        {
            List<IScrollItemData> dataList = new List<IScrollItemData>();
            Queue<MailRewardData> dataQueue = new Queue<MailRewardData>(rewardDataList);
            MailRewardScrollData scrollData = new MailRewardScrollData();

            // A full row is pushed and replaced, and continue re-tests the loop without dequeuing,
            // so no reward is skipped; for example, 7 rewards give rows of 3, 3 and 1.
            while (dataQueue.Count > 0)
            {
                if (scrollData.RewardDataList.Count >= 3)
                {
                    dataList.Add(scrollData);
                    scrollData = new MailRewardScrollData();

                    continue;
                }

                scrollData.RewardDataList.Add(dataQueue.Dequeue());
            }

            // Keeps the last partial row; an empty list produces no rows at all.
            if (scrollData.RewardDataList.Count > 0)
            {
                dataList.Add(scrollData);
            }

            scrollRect.Init();
            scrollRect.SetData(dataList);
        }

        protected override void Awake()
        {
            base.Awake();

            // The background and the confirm button run the same closeCallBack, each with its own
            // sound effect.
            bgTrigger.AddListener(() => closeCallBack?.Invoke());
            bgTrigger.AddListener(() => SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject));
            confrimButton.onClick.AddListener(() => closeCallBack());
            confrimButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Click, confrimButton.gameObject));

            FeatureOption featureValue = FeatureMatrix.Get("CardPoint");

            // Visibility here follows only the feature flag; SetData may hide it again when no
            // reward is a card.
            cardPointUI.SetActive(featureValue == FeatureOption.Enable);
            var notchSupport = GetComponentInParent<NotchSupport>();
            // When a parent NotchSupport exists but is disabled, the card point UI is raised by
            // its MarginBottom; for example, y = -300 with a margin of 40 becomes -260.
            if (notchSupport != null && !notchSupport.enabled)
            {
                var localPosition = cardPointUI.transform.localPosition;
                float posY = localPosition.y + notchSupport.MarginBottom;
                cardPointUI.transform.localPosition = cardPointUI.transform.localPosition.OverrideY(posY);
            }

            // The popup stays inactive until Initialize calls Open.
            gameObject.SetActive(false);
        }

        public void Initialize(string rewardKey, List<MailRewardData> rewardDataList, Action callBack)
        {
            Open();

            // Without a caller callback the popup closes with Close; with one it uses QuickClose
            // and then runs the caller's code.
            if (callBack == null)
            {
                closeCallBack += Close;
            }
            else
            {
                closeCallBack += QuickClose;
                closeCallBack += callBack;
            }

            // Duplicates are merged and the result sorted before display, so the count text and
            // the rows both reflect the merged list.
            var distinct = MailParser.Distinct(rewardDataList);
            var result = MailParser.Sort(distinct).ToList();
            Chore.Execute(SetData(result));

            SetTitleText(rewardKey);
        }

        void SetTitleText(string key)
        {
            // Keys not listed here leave the title text as it already is.
            switch (key)
            {
                // 레벨업, 일일 보상
                case "LEVEL_UP_SUBSCRIPTION_REWARD":
                    FontManager.CheckDefaultFont(titleText).text = LocalizationDataRepository.TranslateText("ShopItemData/Shop/DisplayName/E0E095A8D719");
                    break;
                case "DAILY_SUBSCRIPTION_REWARD":
                    FontManager.CheckDefaultFont(titleText).text = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/37BC4F99");
                    break;
                case "SHOP_ITEM_PURCHASED":
                    FontManager.CheckDefaultFont(titleText).text = LocalizationDataRepository.TranslateText("Text/Mail/Rewards/shopPurchased");
                    break;
                case "CUMULATIVE_REWARD":
                    FontManager.CheckDefaultFont(titleText).text = LocalizationDataRepository.TranslateText("Text/Mail/Rewards/Cumulative");
                    break;
                case "COLLECTION_REWARD":
                    FontManager.CheckDefaultFont(titleText).text = LocalizationDataRepository.TranslateText("Text/Mail/Rewards/Collection");
                    break;
                case "DAILYMISSION_REWARD":
                    FontManager.CheckDefaultFont(titleText).text = LocalizationDataRepository.TranslateText("Text/Mail/Rewards/DailyMission");
                    break;
                case "GRIND_REWARD":
                    FontManager.CheckDefaultFont(titleText).text = LocalizationDataRepository.TranslateText("Text/Mail/Rewards/Grind");
                    break;
                // Both promotion keys share one localized title.
                case "RANKING_PVP_PROMOTE_REWARD":
                case "CHALLENGE_PROMOTE_REWARD":
                    FontManager.CheckDefaultFont(titleText).text = LocalizationDataRepository.TranslateText("Text/Mail/Rewards/Rank/Promotion");
                    break;
                case "EVENT_QUEST_REWARD":
                    FontManager.CheckDefaultFont(titleText).text = LocalizationDataRepository.TranslateText("Text/Mail/Rewards/EventQuest");
                    break;

                case "EXTRA_EXP_REWARD":
                    FontManager.CheckDefaultFont(titleText).text = LocalizationDataRepository.TranslateText("Text/Mail/Rewards/ExtraExp");
                    break;
                default:
                    break;
            }
        }
        public override Tween GetCloseSequence()
        {
            // Unity's overloaded null check also catches a destroyed GameObject, in which case no
            // close tween is returned.
            if (gameObject == null)
                return null;
            var sequence = base.GetCloseSequence();
            // Input is blocked from the start of the close tween until it completes, so the popup
            // can't be used while it animates out.
            sequence.OnStart(() => new ModalModule.EnableInputBlock().Dispatch());
            sequence.OnComplete(() => new ModalModule.DisableInputBlock().Dispatch());
            return sequence;
        }

        IEnumerator SetData(List<MailRewardData> rewardDataList)
        {
            this.rewardDataList = rewardDataList;

            // The frame size is picked by count: 7 or more rewards use the large frame with the
            // viewport catching raycasts, 4 to 6 use medium, and 0 to 3 use small.
            if (rewardDataList.Count > 6)
            {
                rewardsContainer.sizeDelta = large;
                viewport.raycastTarget = true;
            }
            else if (rewardDataList.Count > 3)
            {
                rewardsContainer.sizeDelta = medium;
                viewport.raycastTarget = false;
            }
            else
            {
                rewardsContainer.sizeDelta = small;
                viewport.raycastTarget = false;
            }

            // The localized count format receives the total number of rewards after merging, not
            // the number of rows.
            FontManager.CheckDefaultFont(countText).text = string.Format(LocalizationDataRepository.TranslateText("Text/Count"), rewardDataList.Count);

            // Waits one frame after the resize, so the rows are built and handed to the scroll
            // rect on the next frame.
            yield return null;

            var dataList = new List<IScrollItemData>();
            var dataQueue = new Queue<MailRewardData>(rewardDataList);
            MailRewardScrollData scrollData = new MailRewardScrollData();

            // Groups rewards into rows of at most three, matching the row size in the handler; 4
            // rewards give rows of 3 and 1.
            while (dataQueue.Count > 0)
            {
                if (scrollData.RewardDataList.Count >= 3)
                {
                    dataList.Add(scrollData);
                    scrollData = new MailRewardScrollData();
                    continue;
                }
                scrollData.RewardDataList.Add(dataQueue.Dequeue());
            }

            if (scrollData.RewardDataList.Count > 0)
            {
                dataList.Add(scrollData);
            }

            scrollRect.Init();
            scrollRect.SetData(dataList);

            // With the feature enabled, the card point UI stays visible only if any reward has the
            // product type "Card"; with it disabled, it keeps the hidden state set in Awake.
            var cardPointModuleV2 = FeatureMatrix.Get("CardPoint");
            if (cardPointModuleV2 == FeatureOption.Enable)
            {
                cardPointUI.SetActive(rewardDataList.Exists(data => data.ProductType == "Card"));
            }
        }
    }
}
