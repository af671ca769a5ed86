/*
 * Wraps a card description for the duel hand. Name, id and cost are read live from the
 * description, while the card type is looked up once by name in the card data repository at
 * construction. Availability, discard mark and in-use are local flags, and the valid slot count is
 * asked of a DuelModule on each call.
 */
using Melvezo;
using System.Runtime.CompilerServices;
using EvtaRel;
using EvtaRel.Data;

namespace ZenviRen.DuelScene
{
	public class HandCard
	{
		readonly CardDesc cardDesc;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public HandCard(CardDesc cardDesc)
		{
			this.cardDesc = cardDesc;
			// 카드 종류는 카드 데이터에서 가져온다
			CardType = ZenviRen.Data.DB.CardDataRepository.GetCardData(cardDesc.Name).cardType;
		}

		public bool IsAvailable { get; set; } = true;
		public bool IsMarkedDiscard { get; set; }
		/// <summary>
		/// Replacement needs both conditions on the description: not yet replaced and still
		/// available there; the local IsAvailable flag plays no part.
		/// </summary>
		public bool IsAbleToReplace => !cardDesc.IsReplaced && cardDesc.IsCardAvailable;
		public bool IsBeingUsed { get; set; }

		public string Name => cardDesc.Name;
		public int CardId => cardDesc.CardId;
		public int CardCost => cardDesc.CardCost;
		public CardType CardType { get; private set; }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetValidSlotCount(DuelModule module) => module.GetValidatedSlotList(cardDesc.Owner, CardId).Count;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CardDesc GetCardDesc() => cardDesc;
	}
}
