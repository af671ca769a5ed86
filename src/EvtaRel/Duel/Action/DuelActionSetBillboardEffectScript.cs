/*
 * Queues the billboard effect named by effectName on one battlefield slot, in non-PvP duels.
 * Validate accepts the action only while that slot holds a character. Process adds no further
 * checks and emits a single SetBillboardEffectScript execution.
 */
#nullable enable

using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class DuelActionSetBillboardEffectScript : DuelActionBase
    {
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        private readonly SlotEnum slotEnum;
        
        [JsonProperty]
        private readonly string effectName;
        public DuelActionSetBillboardEffectScript(PlayerNo playerNo, SlotEnum slotEnum, string effectName) : base(playerNo) { this.slotEnum = slotEnum; this.effectName = effectName; }
        
        public override bool Validate(Duel duel)
        {
            if (duel.DuelType.IsPvp())
            {
                return false;
            }

            // An empty slot fails validation, so this action never queues the effect on a slot
            // without a character.
            return duel.Battlefield.GetSlot(slotEnum).GetCharacter() != null;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            executions.Add(new SetBillboardEffectScript(slotEnum, effectName));
            return executions;
        }
    }
}
