/*
 * Turns one flag on or off for each slot in a list, applying the same add or remove rule as
 * SetSlotFlag to every slot in list order.
 */
using System.Collections.Generic;
using Melvezo;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    public class SetSlotFlagScript : ExecutionBase
    {
        [JsonProperty] private readonly List<SlotEnum> slotEnumList;
        [JsonProperty] private readonly SlotFlag flag;
        [JsonProperty] private readonly bool value;

        public SetSlotFlagScript(List<SlotEnum> slotEnumList, SlotFlag flag, bool value)
        {
            this.flag = flag;
            this.slotEnumList = slotEnumList;
            this.value = value;
        }
        
        public override void Execute(Duel duel)
        {
            // An empty list changes nothing; a slot listed twice ends in the same state as once,
            // since adding checks for the flag first.
            foreach (var slotEnum in slotEnumList)
            {
                var slot = duel.Battlefield.GetSlot(slotEnum);
                if (this.value)
                    slot.Flags.AddIfNotExist(this.flag);
                else
                    slot.Flags.Remove(this.flag);
            }
        }
    }
}
