/*
 * Shows a card's detail next to a row of deck slot buttons so the card can be sent to a chosen
 * slot. Awake wires every slot button to dispatch AddToDeck with its slot index and play a sound.
 * A show message opens the popup and records the card, and StopGlowCall switches each slot's
 * NotEmptyBg child on or off.
 */
using System.Collections.Generic;
using ZenviRen.DeckEditor;
using ZenviRen.Sound;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DeckEditor
{
    public class CardAddToDeckPopup : BasePopup
    {
        [SceneObject("./Background")] private BackgroundTrigger bgTrigger;
        [SceneObject("./CARD_Detail")] private CardViewLayout cardView;
        [SceneObject("./DeckSlotList")] private Transform slotListRoot;

        private List<Button> slotList;
        /// <summary>
        /// Set only by the show handler, and AddToDeck reads it, so a slot click is expected after
        /// a show.
        /// </summary>
        private CardElement cardElement;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(Close);

            slotList = new List<Button>(slotListRoot.GetComponentsInChildren<Button>());
            
            foreach (var slot in slotList)
            {
                // The slot index is the button's sibling position under its parent, captured
                // separately for each button.
                int index = slot.transform.GetSiblingIndex();
                slot.onClick.AddListener(() =>
                {
                    AddToDeck(index);
                    SoundModule.PlaySoundGroup("UI_Deck_Cardslot_Release");
                });
            }

            gameObject.SetActive(false);
        }

        [Handler]
        private void OnShowCardAddToDeckPopup(DeckEditorMessage.ShowCardAddToDeckPopup msg)
        {
            Open();
            cardElement = msg.CardElement;
            cardView.Set(msg.CardElement.CardData, msg.CardElement.Level, 0);
        }

        [Handler]
        private void OnHandle(StopGlowCall msg)
        {
            // NotEmptyBg turns on only for the slot whose list position equals Index; an Index
            // outside 0 to Count-1 turns them all off.
            for (int i = 0; i < slotList.Count; i++)
            {
                if (msg.Index == i)
                {
                    var glowObject = slotList[i].gameObject.FindChildByName("NotEmptyBg");
                    glowObject.SetActive(true);
                }
                else
                {
                    var glowObject = slotList[i].gameObject.FindChildByName("NotEmptyBg");
                    glowObject.SetActive(false);
                }
            }
        }

        private void AddToDeck(int slotIndex)
        {
            var message = new DeckEditorMessage.AddToDeck();
            message.SlotIndex = slotIndex;
            // The card is identified by its Index from the last show message.
            message.CardIndex = cardElement.Index;
            message.Dispatch();
            // The message is dispatched before the popup closes.
            Close();
        }

        public class StopGlowCall : MessageBase
        {
            public int Index { get; set; }
        }
    }
}
