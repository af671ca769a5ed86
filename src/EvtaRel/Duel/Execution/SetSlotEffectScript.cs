/*
 * Carries a slot floor effect and the list of slots it applies to, both as serialized public
 * fields. Its Execute leaves the duel's state untouched.
 */
#pragma warning disable 0169

using System.Collections.Generic;

namespace EvtaRel.Duel.Execution
{
    class SetSlotEffectScript : ExecutionBase
    {
        public SetSlotEffectScript(List<SlotEnum> slotEnums, SlotFloorEffect slotFloorEffect)
        {
            SlotEnums = slotEnums;
            this.SlotFloorEffect = slotFloorEffect;
        }


        public override void Execute(Duel duel)
        {
        }

        [Newtonsoft.Json.JsonProperty]
        public readonly List<SlotEnum> SlotEnums;

        [Newtonsoft.Json.JsonProperty]
        public readonly SlotFloorEffect SlotFloorEffect;
    }
}
