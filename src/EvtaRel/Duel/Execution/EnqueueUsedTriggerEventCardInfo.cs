/*
 * Appends a used trigger event card entry to the duel's queue; DequeueUsedTriggerEventCardInfo
 * later takes entries from the front of it.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
	class EnqueueUsedTriggerEventCardInfo : ExecutionBase
	{
		[JsonProperty]
		private UsedTriggerEventCardInfo info;

		[JsonConstructor]
		public EnqueueUsedTriggerEventCardInfo(UsedTriggerEventCardInfo info)
		{
			this.info = info;
		}

		public override void Execute(Duel duel)
		{
			duel.UsedTriggerEventCardInfos.Enqueue(info);
		}
	}
}
