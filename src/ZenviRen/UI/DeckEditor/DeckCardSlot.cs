/*
 * Deck-side editor slot: setting a card makes it draggable and clears its drag highlight, while
 * resetting clears the highlight and plays the flip-to-empty sequence.
 */
using DG.Tweening;
using Melvezo;
using UnityEngine;
using ZenviRen.DeckEditor;

namespace ZenviRen.UI.DeckEditor
{
    public class DeckCardSlot : DeckEditorCardSlot
    {
        [SceneObject("./Effect")]
        private StatusSelector dragEffectSelector;
        public override SlotType Type => SlotType.Deck;

        protected override void Awake()
        {
            base.Awake();
        }

        public override void SetCard(CardElement element)
        {
            base.SetCard(element);
            Dragable = true;
            ShowDragEffect(false);
        }

        protected override void ResetCard()
        {
            base.ResetCard();
            ShowDragEffect(false);
            GetFlipEmptySequence(true).Play();
        }
        
        
        public void ShowDragEffect(bool isDrag)
        {
            if (!isDrag){
                dragEffectSelector.Set("NoEffect");
            }else{
                // The highlight depends on the slot's current contents: without CardData it shows
                // "Empty", and with a card it shows "NotEmpty".
                dragEffectSelector.Set(CardData != null ? "NotEmpty" : "Empty");
            }
        }
    }
}
