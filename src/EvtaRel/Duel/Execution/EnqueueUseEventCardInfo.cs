/*
 * Appends a used event card entry to the duel's queue; DequeueUsedEventCardInfo later takes
 * entries from the front of it.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
	class EnqueueUseEventCardInfo : ExecutionBase
	{
		[JsonProperty]
		private UsedEventCardInfo targetInfo;

		[JsonConstructor]
		public EnqueueUseEventCardInfo(UsedEventCardInfo targetInfo)
		{
			this.targetInfo = targetInfo;
		}

		public override void Execute(Duel duel)
		{
			duel.UsedEventCardInfos.Enqueue(targetInfo);
		}
	}
}
