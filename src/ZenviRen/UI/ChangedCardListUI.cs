/*
 * Lays out compact card views for a list of CardInfo entries. Initilaize clones cardSample under
 * cardListGroup once per entry and wires each clone's click to dispatch a change-log popup call.
 * Update then rewrites those same views in place and hides any surplus ones. In both paths, a card
 * at level 0 is drawn at level 1 but grayscaled.
 */
using System.Collections.Generic;
using static ZenviRen.Data.DB;
using UnityEngine;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using Melvezo;
using IxmeZa;
using ZenviRen.UI;
using EvtaRel;

namespace ZenviRen.UI
{
    public class ChangedCardListUI : MVUIPartBehaviour
    {
        public class Initilaize : MessageBase
        {
            public List<CardInfo> ChangedCardList;
        }
        
        public class Update : MessageBase
        {
            public List<CardInfo> ChangedCardList;
        }
        [SceneObject("./CardListGroup")]
        private Transform cardListGroup;
        [SceneObject("./CARD_Compact_RT")]
        private CardView cardSample;
        
        [Handler]
        void Handler(Initilaize msg)
        {
            CardView newObj;
            foreach (var ele in msg.ChangedCardList)
            {
                // SetActive(true) is called on each clone so it shows whatever the template's own
                // active state is.
                newObj = Instantiate(cardSample, cardListGroup);
                newObj.SetActive(true);

                ShowDetailCardPointerHandler showDetailCardPointerHandler = newObj.GetComponent<ShowDetailCardPointerHandler>();
                // The click handler is subscribed only here, once per clone; Update reuses these
                // views and adds no subscriptions.
                showDetailCardPointerHandler.OnClick += OnShowCardChangedLogPopup;

                var cardData = CardDataRepository.GetCardData(ele.CardName);
                // Display level is clamped to at least 1, so an entry with Level 0 renders as
                // level 1, while grayscale below still comes from the raw 0.
                var level = Mathf.Max(ele.Level, 1);
                var cardView = newObj.GetComponent<CardView>();
                cardView.Set(cardData, level);
                cardView.IsGrayscale = (ele.Level == 0 ? true : false);
            }
        }
        
        [Handler]
        void Handler(Update msg)
        {
            // Reuses the views created by Initilaize instead of instantiating.
            // GetComponentsInChildren also returns inactive children only if asked, so it is
            // asked here and views hidden earlier stay in this list.
            var allcards = new List<CardView>(cardListGroup.GetComponentsInChildren<CardView>(true));
            for (int i = 0; i < allcards.Count; i++)
            {
                // With more views than entries, the first entries are filled and the rest hidden:
                // 5 views and 3 entries set views 0–2 and hide 3–4. Otherwise each view i takes
                // entry i, so with 3 views and 5 entries, entries 3 and 4 get no view.
                if (allcards.Count > msg.ChangedCardList.Count)
                {
                    if (i < msg.ChangedCardList.Count)
                    {
                        var card = msg.ChangedCardList[i];
                        var cardData = CardDataRepository.GetCardData(card.CardName);
                        var level = Mathf.Max(card.Level, 1);
                        allcards[i].SetActive(true);
                        // As in Initilaize, IsGrayscale is reset from the raw level of the new card.
                        allcards[i].Set(cardData, level);
                        allcards[i].IsGrayscale = (card.Level == 0 ? true : false);
                    }
                    else
                    {
                        allcards[i].SetActive(false);
                    }
                }
                else
                {
                    var card = msg.ChangedCardList[i];
                    var cardData = CardDataRepository.GetCardData(card.CardName);
                    var level = Mathf.Max(card.Level, 1);
                    allcards[i].SetActive(true);
                    allcards[i].Set(cardData, level);
                    allcards[i].IsGrayscale = (card.Level == 0 ? true : false);
                }
            }
        }

        /// <summary>
        /// Reads the card name back from the clicked view, so the popup call matches whatever card
        /// the view currently shows, including after Update.
        /// </summary>
        private void OnShowCardChangedLogPopup(CardView cardView)
        {
            var info = cardView.GetCardInfo();
            new Call_CardChangedLogPopup
            {
                CardName = info.CardName,
            }.Dispatch();
            
            SoundModule.PlayUISound(UISound.Click, gameObject);
        }
        
        public class Call_CardChangedLogPopup : MessageBase
        {
            public string CardName;
        }
    }
}
