/*
 * Shows the leader and card list of another user's deck. Awake collects the slot selectors and
 * card views under DeckCardList, and Initialize pairs the two lists by index. Initialize sets a
 * title with the user name and looks up the leader entry from the deck's leader card. It then
 * fills the leader card view, name and description, the description using the leader's trigger
 * values. Each slot then shows a card at its level or the empty state.
 */
using Newtonsoft.Json;
using MVTCG.Network;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI.StateSelector;
using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Data;
using Sirenix.OdinInspector;
using ZenviRen.Localization;
using Melvezo;

namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    public class OpponentDeckDetailViewPopup : BasePopup
    {
        [SceneObject("./TitleText")]
        private Text titleText;

        [SceneObject("./CARD_Leader")]
        private CardView cardView;

        [SceneObject("./LeaderNameText")]
        private Text leaderNameText;

        [SceneObject("./DescriptionText")]
        private Text descriptionText;

        [SceneObject("./DeckCardList")]
        private Transform deckGroup;

        private List<StateSelector_V3> slotList;
        private List<CardView> cardList;

        private string userName;
        private DeckInfo deckInfo;

        protected override void Awake()
        {
            // Both lists follow child order and are filled before base.Awake; slot i and card view
            // i must belong to the same slot.
            slotList = new List<StateSelector_V3>(deckGroup.GetComponentsInChildren<StateSelector_V3>());
            cardList = new List<CardView>(deckGroup.GetComponentsInChildren<CardView>());

            base.Awake();
        }

        public void Initialize(string userName, DeckInfo deckInfo)
        {
            this.userName = userName;
            this.deckInfo = deckInfo;

            string textKey;
            string[] values;
            //덱정보
            titleText.text = userName + "님의 덱";

            // The deck's leader card is resolved to a leader entry, and that entry's Name keys the
            // card data lookup.
            var leaderInfo = LeaderDataRepository.Find(deckInfo.LeaderCard);
            var leaderData = CardDataRepository.GetCardData(leaderInfo.Name);
            textKey = leaderData.currentAliasKey;
            values = LeaderDataRepository.GetLeaderTriggerValue(leaderInfo.Name).ToArray();

            cardView.Set(leaderData, 1, 0);
            leaderNameText.SetTextTranslator(textKey);
            descriptionText.SetTextTranslator(leaderInfo.DescKey, values);

            for (int i = 0; i < slotList.Count; i++)
            {
                // Slots past the deck's card count show "EmptyCard", e.g. 30 slots and 28 cards
                // leave the last 2 empty; cards past the slot count are not shown.
                if (i >= deckInfo.Cards.Count)
                {
                    slotList[i].Set("EmptyCard");
                }
                else
                {
                    var card = deckInfo.Cards[i];

                    slotList[i].Set("HandCard");
                
                    var cardData = CardDataRepository.GetCardData(card.CardName);
                    // Card view i is filled for slot i, so cardList needs at least as many entries
                    // as there are filled slots.
                    cardList[i].Set(cardData, card.Level, 0);
                }  
            }
        }
    }
}
