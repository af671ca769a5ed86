/*
 * Turns one flag on or off for a single battlefield slot.
 */
using Melvezo;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    public class SetSlotFlag : ExecutionBase
    {
        [JsonProperty] private readonly SlotEnum slotEnum;
        [JsonProperty] private readonly SlotFlag flag;
        [JsonProperty] private readonly bool value;
        public SetSlotFlag(SlotEnum slotEnum, SlotFlag flag, bool value) { this.slotEnum = slotEnum; this.flag = flag; this.value = value; }

        public override void Execute(Duel duel)
        {
            var slot = duel.Battlefield.GetSlot(this.slotEnum);
            // AddIfNotExist keeps the flag from being added twice when it is already set, so
            // repeated true values leave one copy; false removes it.
            if (this.value)
                slot.Flags.AddIfNotExist(this.flag);
            else
                slot.Flags.Remove(this.flag);
        }
    }
}
