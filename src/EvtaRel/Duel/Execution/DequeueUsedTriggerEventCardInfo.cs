/*
 * Removes the oldest entry from the duel's used trigger event card queue and looks up its card
 * description. Execute never reads the stored cardName.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
	class DequeueUsedTriggerEventCardInfo : ExecutionBase
	{
		[JsonProperty]
		private readonly string cardName;

		[JsonConstructor]
		public DequeueUsedTriggerEventCardInfo(string cardName)
		{
			this.cardName = cardName;
		}

		public override void Execute(Duel duel)
		{
			var useCardInfo = duel.UsedTriggerEventCardInfos.Dequeue();
			var desc = duel.FindCardDesc(useCardInfo.CardId);
		}
	}
}
