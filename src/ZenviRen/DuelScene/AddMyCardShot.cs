/*
 * Plays the local player's draw one card at a time. The constructor only captures the cards and
 * libraryCnt in a closure, and Build runs it, queuing a DrawMyCardMessage for each card at
 * successive times and returning the total duration.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public class AddMyCardShot : PresentationShotBase
    {

		public AddMyCardShot(List<CardDesc> cards, int libraryCnt)
		{
            buildFunc = () =>
            {
                for (int i = 0; i < cards.Count; i++)
                {
                    var card = cards[i];

                    EffectPreload.TryLoadCardEffects(card.Name, true);

                    // This is the library count shown while card i is drawn, with the cards still
                    // to come added back. So 3 cards with libraryCnt 20 carry 22, 21 and 20.
                    int count = libraryCnt + (cards.Count - i - 1);
                    var message = new DrawMyCardMessage()
                    {
                        CardToDraw = card,
						Level = card.Level,
                        LibraryCount = count,
                    };

                    messages.Add(duration, message);
                    // The last card advances the shot by DrawMyCardDuration and every earlier card
                    // by AddMyHandCardDuration.
                    duration += i + 1 == cards.Count ? PresentationDataRepository.Data.PlayerHand.DrawMyCardDuration : PresentationDataRepository.Data.PlayerHand.AddMyHandCardDuration;
                }

                return duration;
            };
        }

        public override float Build()
		{
			return buildFunc.Invoke();
		}

		private System.Func<float> buildFunc;
    }
}
