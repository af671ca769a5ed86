/*
 * Queues one DrawOpponentCardMessage for the whole batch of cards at the shot's current time. It
 * then lengthens the shot by a fixed delay plus a time for each card.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class AddEnemyCardShot : PresentationShotBase
    {
        public AddEnemyCardShot(List<CardDesc> cards, int libraryCnt, bool isReplaced = false)
        {
            messages.Add(duration, new DrawOpponentCardMessage()
            {
                Cards = cards,
                LibraryCount = libraryCnt,
                IsReplaced = isReplaced,
            });

            // For 3 cards the shot grows by AddOpponentHandCardDelay plus 3 ×
            // AddOpponentHandCardDuration. An empty list still adds the delay.
            duration += PresentationTimingConstants.AddOpponentHandCardDelay + PresentationTimingConstants.AddOpponentHandCardDuration * cards.Count;
        }
    }
}
