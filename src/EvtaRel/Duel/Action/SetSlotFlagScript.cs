/*
 * Script-only action that, outside PvP duels, sets or clears one slot flag on a list of slots
 * through a single SetSlotFlagScript execution.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class SetSlotFlagScript : DuelActionBase
    {
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public readonly SlotFlag flag;
        
        /// <summary>
        /// Each slot is serialized by enum name; the constructor takes this list before flag, in a
        /// different order from the field declarations.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public readonly List<SlotEnum> slotEnumList;
        
        [JsonProperty]
        public readonly bool value;

        public SetSlotFlagScript(PlayerNo playerNo, List<SlotEnum> slotEnumList, SlotFlag flag, bool value) : base(playerNo)
        {
            this.flag = flag;
            this.slotEnumList = slotEnumList;
            this.value = value;
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }
        
        public override List<IExecution> Process(Duel duel)
        {
            // Unlike SetPlayerFlagScript, this does not split on true or false; value is passed
            // through for the execution to act on.
            return new List<IExecution>
            {
                new EvtaRel.Duel.Execution.SetSlotFlagScript(slotEnumList, this.flag, value)
            };
        }
    }
}
