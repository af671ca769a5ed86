/*
 * Popup that lists the cards in the renewal event under a title showing the event's date range.
 * Initialize formats that range in local time, creates a compact card view for each entry and then
 * opens the popup. Confirm closes quickly and dispatches GoDecomposeScene, which CardRenewalModule
 * handles by rechecking the event window before switching state. Tapping the background only
 * closes the popup.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Sound;
using EvtaRel.Data;
using Melvezo;
using IxmeZa;
using Sirenix.Utilities;
using SilvervineServerEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Protocol;
using CardInfo = EvtaRel.CardInfo;


namespace ZenviRen.UI
{
    public class DecomposeNoticePopup : BasePopup
    {
        public class GoDecomposeScene : MessageBase
        {
        }
        
        [Injection]
        private CardModule cardModule;
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;
        [SceneObject("./Text_Title")]
        private Text titleText;
        [SceneObject("./ConfirmButton")]
        private Button confirmButton;
        [SceneObject("./ScrollRect/Content")]
        private Transform content;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger);
            });
            
            confirmButton.onClick.AddListener(() =>
            {
                QuickClose();
                new GoDecomposeScene().Dispatch();
                SoundModule.PlayUISound(UISound.Click, confirmButton);
            });
        }
        
        public void Initialize(Timestamp endTime, List<CardInfo> cardInfoList)
        {
            var startTime = CardRenewalDataRepository.DisplayStartTime.ToDateTime(Timezone.UTC);
            // Both times are converted from UTC to the device's local time zone before month and
            // day are read, so the shown dates can differ from the UTC dates.
            var localOpenTime = System.TimeZone.CurrentTimeZone.ToLocalTime(startTime);
            var localEndTime = System.TimeZone.CurrentTimeZone.ToLocalTime(endTime.ToDateTime(Timezone.UTC));
            // The end date shown is the day before EndTime: a local start of 3/1 and a local end
            // of 3/15 00:00 give the title "3/1 ~ 3/14".
            var lastDay = localEndTime.AddDays(-1);
            var openMonth = localOpenTime.Month; 
            var openDay = localOpenTime.Day;
            var endMonth = lastDay.Month; 
            var endDay = lastDay.Day; 
            
            var time = $"{openMonth}/{openDay} ~ {endMonth}/{endDay}";
            // The range is set as a format argument and the translation applied again, so the
            // localized title text includes it.
            titleText.GetComponent<TextTranslator>().SetStringFormatArgs(time);
            titleText.GetComponent<TextTranslator>().ApplyTranslate();
            
            var allCards = cardModule.GetAllCards();
            var myCardNameSet = allCards.Select(x => x.cardName.RawValue).ToHashSet();

            foreach (var ele in cardInfoList)
            {
                var cardView = Instantiate(BundleResources.Load<CardView>(UIPrefabPath.CARD_Compact_RT), content);
                var cardData = CardDataRepository.GetCardData(ele.CardName);
                var level = Mathf.Max(ele.Level, 1);
                cardView.Set(cardData, level);
                // Grayscale here depends on whether the user's collection contains the card name,
                // not on the entry's Level as in ChangedCardListUI; a Level 0 entry is still drawn
                // at level 1.
                cardView.IsGrayscale = !myCardNameSet.Contains(ele.CardName);
            }
            
            Open();
        }
    }
}
