/*
 * Script-only action that, outside PvP duels, returns one SetSlotEffectScript execution that
 * applies a single floor effect to a list of slots.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class DuelActionSetSlotEffectScript : DuelActionBase
    {
        /// <summary>
        /// Slots to affect. Each list item is written and read as its enum name rather than a
        /// number, so stored scripts depend on the member names of SlotEnum.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        private readonly List<SlotEnum> slotEnums;

        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        private readonly SlotFloorEffect slotFloorEffect;

        public DuelActionSetSlotEffectScript(PlayerNo playerNo, List<SlotEnum> slotEnums, SlotFloorEffect slotFloorEffect) : base(playerNo)
        {
            this.slotEnums = slotEnums;
            this.slotFloorEffect = slotFloorEffect;
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            return new List<IExecution>
            {
                new EvtaRel.Duel.Execution.SetSlotEffectScript(this.slotEnums, slotFloorEffect),
            };            
        }
    }
}
