/*
 * Passes the player, card id and token flag to the AddCardToUsedZone constructor and also keeps
 * them in its own public read-only fields.
 */
namespace EvtaRel.Duel.Execution
{
	internal class ExileAfterKnockOut : AddCardToUsedZone
	{
		public readonly PlayerNo PlayerNo;
		public readonly int CardId;
		public readonly bool IsToken;
		public ExileAfterKnockOut(PlayerNo playerNo, int cardId, bool isToken) : base(playerNo, cardId, isToken) { PlayerNo = playerNo; CardId = cardId; IsToken = isToken; }
	}
}
