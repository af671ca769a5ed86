/*
 * Swaps two characters on the battlefield, identified by card id: Execute hands both ids to
 * Battlefield.SwapCharacter, while the start and end slots are carried in the serialized
 * execution.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    public class SwapCharacter : ExecutionBase
    {
        [JsonProperty] public readonly int StartCardId;
        [JsonProperty] public readonly int EndCardId;
        [JsonProperty] public readonly SlotEnum StartSlotEnum;
        [JsonProperty] public readonly SlotEnum EndSlotEnum;
        public SwapCharacter(int startCardId, int endCardId, SlotEnum startSlotEnum, SlotEnum endSlotEnum) { this.StartCardId = startCardId; this.EndCardId = endCardId; this.StartSlotEnum = startSlotEnum; this.EndSlotEnum = endSlotEnum; }

        public override void Execute(Duel duel)
        {
            var battlefield = duel.Battlefield;
            battlefield.SwapCharacter(this.StartCardId, this.EndCardId);
        }
    }
}
