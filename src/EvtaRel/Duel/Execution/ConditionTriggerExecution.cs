/*
 * Carries a condition change on a card: an optional source card id, the condition id, the card
 * name, the targets and the new status. TriggerType is not a constructor parameter and is always
 * ConditionChanged. Execute returns at once, so running this object does not change the duel.
 */
using EvtaRel.Data;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvtaRel.Duel.Execution
{
	public class ConditionTriggerExecution : ExecutionBase
	{
		[JsonProperty] public readonly int? SourceCardId;
		[JsonProperty] public readonly int ConditionId;
		[JsonProperty] public readonly string SourceCardName;
		[JsonProperty] public readonly TriggerType TriggerType;
		[JsonProperty] public readonly List<TargetInfo> Targets;
		[JsonProperty] public readonly ConditionStatus ConditionStatus;

		[JsonConstructor]
		public ConditionTriggerExecution(int? sourceCardId, int conditionId, string sourceCardName, List<TargetInfo> targets,
			ConditionStatus conditionStatus)
		{
			SourceCardId = sourceCardId;
			ConditionId = conditionId;
			SourceCardName = sourceCardName;
			TriggerType = TriggerType.ConditionChanged;
			Targets = targets;
			ConditionStatus = conditionStatus;
		}

		public override void Execute(Duel duel)
		{
			return;
		}
	}
}
