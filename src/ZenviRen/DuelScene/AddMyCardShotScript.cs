/*
 * Queues a DrawMyCardMessage for each card in the constructor, preloading its effects first. The
 * messages are spaced by AddMyHandCardDuration, the last card included.
 */
using System.Collections.Generic;
using ZenviRen.Presentation;
using EvtaRel;
using static ZenviRen.Data.DB;

namespace ZenviRen.DuelScene
{
    public class AddMyCardShotScript : PresentationShotBase
    {
		public AddMyCardShotScript(List<CardDesc> cards, int libraryCnt)
		{
			for (int i = 0; i < cards.Count; i++)
			{
                var card = cards[i];

                EffectPreload.TryLoadCardEffects(card.Name, true);

                // Counts down to libraryCnt, so 2 cards with libraryCnt 10 carry 11 and then 10.
                int count = libraryCnt + (cards.Count - i - 1);
                var message = new DrawMyCardMessage()
                {
                    CardToDraw = card,
					Level = card.Level,
                    LibraryCount = count,
                };

                messages.Add(duration, message);
                duration += PresentationDataRepository.Data.PlayerHand.AddMyHandCardDuration;
            }
        }
    }
}
