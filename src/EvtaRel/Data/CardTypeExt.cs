/*
 * Adds an extension method that classifies a CardType value as a character card or not.
 */
namespace EvtaRel.Data
{
	public static class CardTypeExt
	{
		/// <summary>
		/// キャラクターカードか判定。
		/// </summary>
		public static bool IsCharacterCard(this CardType cardType)
		{
			// Only the melee and range character values return true, and every other CardType
			// value returns false.
			return cardType == CardType.MeleeCharacterCard || cardType == CardType.RangeCharacterCard;
		}
	}
}
