/*
 * Abstract base for hand card UI executions. It holds the source card, the target card id, an add
 * flag, and two enums that StringEnumConverter serializes by name. The constructor's TriggerType
 * is optional and defaults to the enum's default value.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using EvtaRel.Duel.Action;
using EvtaRel.Data;

namespace EvtaRel.Duel.Execution
{
	public abstract class HandCardUIExecution : ExecutionBase
	{
		[JsonProperty] public readonly int SourceCardId;
		[JsonProperty] public readonly string SourceCardName;
		[JsonProperty, JsonConverter(typeof(StringEnumConverter))] public readonly TriggerType TriggerType;
		[JsonProperty, JsonConverter(typeof(StringEnumConverter))] public readonly UITriggerExecutionType Type;
		[JsonProperty] public readonly int TargetCardId;
		[JsonProperty] public readonly bool IsAdd;
	    public HandCardUIExecution(int sourceCardId, string sourceCardName, UITriggerExecutionType type, int targetCardId, bool isAdd, TriggerType triggerType = default) { this.SourceCardId = sourceCardId; this.SourceCardName = sourceCardName; this.Type = type; this.TargetCardId = targetCardId; this.IsAdd = isAdd; this.TriggerType = triggerType; }
	}
}
