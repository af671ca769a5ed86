/*
 * Shows the deck a player used on the duel result screen, with a title naming that player and a
 * button that switches to the deck editor state. Awake caches the CardView components under
 * deckRoot and hides the panel. Initialize shows it and fills each cached view from the deck card
 * at the same index.
 */
namespace ZenviRen.UI.DeulResult
{
    using UnityEngine;
    using UnityEngine.UI;
    using Melvezo;
    using System.Collections.Generic;
    using EvtaRel;
    using EvtaRel.Data;
    using static MVStateModule;

    public class UsedDeckListUI : MVUIPartBehaviour
    {
        #region Inspector Variables
        [SceneObject("./TitleText")]
        private Text titleText;
        [SceneObject("./DeckEditorButton")]
        private Button goDeckEditorButton;
        [SceneObject("./deckRoot")]
        private Transform deckRoot;
        #endregion

        private List<CardView> cardList;

        public bool Interactable
        {
            get
            {
                return goDeckEditorButton.interactable;
            }
            set
            {
                goDeckEditorButton.interactable = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            goDeckEditorButton.onClick.AddListener(() => new SwitchToState(State.DeckEditor).Dispatch(null));
            // The number of views found here sets how many deck cards Initialize reads, so
            // deckInfo.Cards needs at least that many entries.
            cardList = new List<CardView>(deckRoot.GetComponentsInChildren<CardView>());
            this.gameObject.SetActive(false);
        }

        public void Initialize(string userName, DeckInfo deckInfo)
        {
            base.gameObject.SetActive(true);
            // userName is passed as the argument for the translated title text.
            TextTranslatorEx.SetTextTranslator(this.titleText, "Text/DuelResult/UsedCard", new object[] { userName });

            for (int i = 0; i < this.cardList.Count; i++)
            {
                // Card data is looked up by name, while the level comes straight from the deck
                // entry.
                var cardData = ZenviRen.Data.DB.CardDataRepository.GetCardData(deckInfo.Cards[i].CardName);
                var cardLevel = deckInfo.Cards[i].Level;
                this.cardList[i].Set(cardData, cardLevel, 0);
            }
        }
    }
}
