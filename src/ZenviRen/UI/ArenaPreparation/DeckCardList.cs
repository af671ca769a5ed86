/*
 * Shows a deck's cards in the slots found under this object. The first InitDeckCardList message
 * fills the slots at once. Each later message plays one sequence: all slots flip to their backs,
 * the new cards are swapped in while hidden, then the slots flip face up again. The running
 * sequence is stored in ActiveTweenPool under this component's hash code, so the next message
 * kills it first.
 */
using EvtaRel;
using static ZenviRen.Data.DB;
using ZenviRen.UI.DeckEditor;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using System.Collections.Generic;

namespace ZenviRen.UI.ArenaPreparation
{
    public class DeckCardList : MVUIPartBehaviour
    {
        public class InitDeckCardList : MessageBase
        {
            public List<CardInfo> CardInfos;
        }

        /// <summary>
        /// Collected once in Awake in hierarchy order. Slot i shows msg.CardInfos[i], so CardInfos
        /// needs at least as many entries as there are slots.
        /// </summary>
        DeckCardSlot[] cardSlots;
        bool isFirst = true;

        protected override void Awake()
        {
            base.Awake();
            cardSlots = GetComponentsInChildren<DeckCardSlot>();
        }

        [Handler]
        void Handler(InitDeckCardList msg)
        {
            if (isFirst)
            {
                isFirst = false;

                for (int i = 0; i < cardSlots.Length; ++i)
                {
                    var slot = cardSlots[i];
                    var cardInfo = msg.CardInfos[i];
                    var cardData = CardDataRepository.GetCardData(cardInfo.CardName);
                    slot.SetCard(cardInfo, cardData);
                }

                return;
            }

            // Stops a flip animation still running from an earlier message before this one starts.
            ActiveTweenPool.Instance.Kill(GetHashCode());

            var killCombo = DOTween.Sequence();

            for (int i = 0; i < cardSlots.Length; ++i)
            {
                var slot = cardSlots[i];
                var t = slot.GetFlipBacksideSequence();
                // Staggers the back flips 0.03 s apart; with 10 slots the last one starts at 0.27
                // s.
                killCombo.Insert(i * 0.03f, t);
            }

            var faceUpSeq = DOTween.Sequence();
            // Runs only after every back flip has finished, so the card faces change while they
            // are hidden.
            faceUpSeq.AppendCallbackFix(() =>
            {
                for (int i = 0; i < cardSlots.Length; ++i)
                {
                    var slot = cardSlots[i];
                    var cardInfo = msg.CardInfos[i];
                    var cardData = CardDataRepository.GetCardData(cardInfo.CardName);
                    slot.SetCard(cardInfo, cardData);
                }
            });

            var frontFlipTon = DOTween.Sequence();
            for (int i = 0; i < cardSlots.Length; ++i)
            {
                var slot = cardSlots[i];
                var t = slot.GetFlipFrontsideSequence();
                frontFlipTon.Insert(i * 0.1f, t);
            }

            var seq = DOTween.Sequence();
            seq.Append(killCombo);
            seq.Append(faceUpSeq);
            seq.Append(frontFlipTon);
            seq.Play();
            ActiveTweenPool.Instance.Add(GetHashCode(), seq);
        }
    }
}
