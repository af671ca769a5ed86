/*
 * Queues one DrawOpponentCardMessage for all given cards, leaving IsReplaced unset, and lengthens
 * the shot by a fixed delay plus a time for each card.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;
using EvtaRel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class AddEnemyCardShotScript : PresentationShotBase
    {
        public AddEnemyCardShotScript(List<CardDesc> cards, int libraryCnt)
        {
            messages.Add(duration, new DrawOpponentCardMessage()
            {
                Cards = cards,
                LibraryCount = libraryCnt,
            });

            // The added time grows linearly with cards.Count, and an empty list still adds
            // AddOpponentHandCardDelay.
            duration += PresentationTimingConstants.AddOpponentHandCardDelay + PresentationTimingConstants.AddOpponentHandCardDuration * cards.Count;
        }
    }
}
