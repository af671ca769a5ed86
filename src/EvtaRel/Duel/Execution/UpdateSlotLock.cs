/*
 * Holds only data: a slot, a condition id and a locked state, as serialized public fields. It has
 * no Execute override of its own.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    internal class UpdateSlotLock : ExecutionBase
    {
        [JsonProperty]
        public readonly SlotEnum SlotEnum;
        [JsonProperty]
        public readonly int ConditionId;
        [JsonProperty]
        public readonly bool IsLocked;
        public UpdateSlotLock(SlotEnum slotEnum, int conditionId, bool isLocked) { this.SlotEnum = slotEnum; this.ConditionId = conditionId; this.IsLocked = isLocked; }
    }
}
