/*
 * A collection grid slot that shows a card, greyed out when not owned, or an empty placeholder
 * when no card is given.
 */
using Melvezo;
using ZenviRen;
using EvtaRel.Data;

using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Serialization;

namespace ZenviRen.UI
{
    public partial class CollectionsCardSlot : MVUIPartBehaviour
    {
        [SerializeField] private GameObject empty;
        public string CardName
        {
            // Returns an empty string rather than null while the slot holds no card.
            get { return cardData == null ? string.Empty : cardData.name; }
        }
        
        [SceneObject("./Card")]
        private Button cardButton;
        
        [SceneObject("./Card/CARD_RT")]
        private CardViewImage cardView;
        
        private CardData cardData;

        public void SetData(CardData cardData, bool have, Action<CardView> onClick = null)
        {
            this.cardData = cardData;

            // Any child reference that is still unset is looked up by child name before use.
            if (cardButton == null)
                cardButton = transform.FindChildByName<Button>("Card");

            if (cardView == null)
                cardView = transform.FindChildByName<CardViewImage>("CARD_RT");
            
            if (empty == null)
                this.empty = transform.FindChildByName("Empty").gameObject;
            
            if (cardData != null)
            {
                empty.SetActive(false);
                
                cardView.SetActive(true);
                // Cards here are always shown at level 1; ownership changes only the grayscale
                // flag.
                cardView.Set(cardData, 1, 0);
                cardView.IsGrayscale = !have;

                cardButton.interactable = true;
            }
            else
            {
                empty.SetActive(true);
                
                cardView.SetActive(false);
                cardButton.interactable = false;
            }
            
            // A null onClick leaves any handler set by an earlier call in place.
            if (onClick != null)
                cardView.GetComponent<ShowDetailCardPointerHandler>().OnClick = onClick;
        }
    }
}
