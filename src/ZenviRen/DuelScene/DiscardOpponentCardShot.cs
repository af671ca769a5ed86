/*
 * Queues one DiscardOpponentCardMessage with MoveToLibrary set to true, and lengthens the shot by
 * a time for each discarded card.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public class DiscardOpponentCardShot : PresentationShotBase
    {
        public DiscardOpponentCardShot(List<CardDesc> cardToDiscards)
        {
            messages.Add(duration, new DiscardOpponentCardMessage()
            {
                CardsToDiscard = cardToDiscards,
                MoveToLibrary = true,
            });

            // The time scales with the card count, so 4 cards add 4 × AddOpponentHandCardDuration
            // and an empty list adds none.
            duration += PresentationDataRepository.Data.PlayerHand.AddOpponentHandCardDuration * cardToDiscards.Count;
        }
    }
}
