/*
 * Tracks whether a card renewal event is open and builds the list of cards it affects. Each card
 * name from CardRenewalDataRepository.GetAllBeforeCard is paired with the level the user owns, or
 * 0 when the user's card table has no row for it. OpenDecomposeNoticePopup rebuilds that list just
 * before it dispatches the popup call, so the popup gets current server data. The GoDecomposeScene
 * handler checks the event window again, showing a notice if needed, before switching to the
 * Decompose state.
 */
using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using IxmeZa;
using ZenviRen.Localization;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using MVTCG.Network;
using SilvervineServerEngine;
using UnityEngine;
using Random = UnityEngine.Random;
using ZenviRen.Protocol;


namespace ZenviRen
{
    using static ZenviRen.Data.DB;
    internal class CardRenewalModule : Module
    {
        [Injection]
        private ServerDataModule serverData;
        
        /// <summary>
        /// Null until ChangedCardInfoList first runs; each run assigns a new list rather than
        /// clearing the old one, so a list handed out earlier is left unchanged.
        /// </summary>
        public List<CardInfo> RenewalCards { get; private set; }
        [Handler]
        void OnHandler(UI.DecomposeNoticePopup.GoDecomposeScene msg)
        {
            // If the window has closed, the user gets the end notice and stays in the current
            // state.
            if (!IsValidTime(true))
                return;
            
            new MVStateModule.SwitchToState(MVStateModule.State.Decompose).Dispatch();
        }

        public void OpenDecomposeNoticePopup()
        {
            ChangedCardInfoList();
            new ModalModule.OpenDecomposeNoticePopupCall()
            {
                ChangedCardInfoList = RenewalCards, EndTime = CardRenewalDataRepository.EndTime,
            }.Dispatch();
        }

        public bool IsValidTime(bool showMessage = false)
        {
            var currentTime = Timestamp.FromDateTime(System.DateTime.UtcNow, Timezone.UTC);
            // Both conditions must hold; because the comparison is <=, a time exactly equal to
            // EndTime still counts as open.
            var isOpen = CardRenewalDataRepository.IsOpen && currentTime <= CardRenewalDataRepository.EndTime;
            if (showMessage && !isOpen)
            {
                new ModalModule.OpenDialogueMessage()
                {
                    Description = LocalizationDataRepository.TranslateText("Text/Renewal/End/Notice"), 
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                }.Dispatch();
            }
            return isOpen;
        }
        
        public void ChangedCardInfoList()
        {
            var cardRows = CardRenewalDataRepository.GetAllBeforeCard();
            RenewalCards = new();

            foreach (var cardName in cardRows)
            {
                var myCardRow = serverData.User.Card.ReadByKey(cardName);
                // Level 0 stands for a card the user does not own; ChangedCardListUI grays out
                // views whose level is 0.
                RenewalCards.Add(new CardInfo(){CardName = cardName.RawValue, Level = (myCardRow == null ? 0 : myCardRow.level)});
            }
        }
    }
}
