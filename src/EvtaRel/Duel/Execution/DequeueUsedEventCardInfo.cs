/*
 * Removes the oldest entry from the duel's used event card queue and looks up its card
 * description. Execute never reads the stored cardName.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
	class DequeueUsedEventCardInfo : ExecutionBase
	{
		[JsonProperty]
		private readonly string cardName;

		[JsonConstructor]
		public DequeueUsedEventCardInfo(string cardName)
		{
			this.cardName = cardName;
		}

		public override void Execute(Duel duel)
		{
			var useCardInfo = duel.UsedEventCardInfos.Dequeue();
			var desc = duel.FindCardDesc(useCardInfo.cardId);
		}
	}
}
