/*
 * Queues one DiscardMyCardsMessage for all cards to discard and lengthens the shot by
 * DiscardHandCardDuration, the same amount whatever the number of cards.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class DiscardMyCardShot : PresentationShotBase
    {
        public DiscardMyCardShot(List<EvtaRel.CardDesc> cardsToDiscard)
        {
            messages.Add(duration, new DiscardMyCardsMessage
            {
                CardsToDiscard = cardsToDiscard
            });

            duration += PresentationTimingConstants.DiscardHandCardDuration;
        }
    }
}
