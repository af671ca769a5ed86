/*
 * Cut that opens the non-reward deck-revision popup by running a ReviseDeck power through the user
 * status.
 */
using Melvezo;
using IxmeZa;

namespace ZenviRen.Roguelike
{
	public class ReviseDeckEventCut : EventCut
	{
		public ReviseDeckEventCut() : base(RoguelikeEventType.ReviseDeck) { }


		public override void Process(RoguelikeModule roguelikeModule)
		{
			roguelikeModule.UserStatus.ProcessPowers(new IPower[] { new ReviseDeck() });
		}
	}
}
