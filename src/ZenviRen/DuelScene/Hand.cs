/*
 * Keeps a player's hand as a list of HandCard objects, building each from a CardDesc and looking
 * cards up by CardId with a linear scan.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZenviRen.DuelScene
{
	internal class Hand : System.Collections.Generic.List<HandCard>
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Hand()
		{

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public HandCard AddCard(EvtaRel.CardDesc cardDesc)
		{
			HandCard card = new HandCard( cardDesc );
			this.Add( card );
			return card;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool RemoveCard(int cardID)
		{
			// If several cards share an ID, only the first match is removed; the method returns
			// false when none is found and leaves the list unchanged.
			var card	= Enumerable.FirstOrDefault(this, handCard => { return handCard.CardId == cardID; });
			if( card == null )
				return false;

			this.Remove( card );
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public HandCard GetHandCard(int cardID)
		{
			// Returns null when no card has this ID.
			return Enumerable.FirstOrDefault(this, card => { return card.CardId == cardID; });
		}
	}
}
