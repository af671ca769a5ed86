/*
 * Places a damage-over-time condition on each listed slot, one condition per slot. This runs in
 * non-PvP duels where GetAIPlayer returns a player for the acting playerNo. For every slot,
 * Process takes a new condition id, registers it, and builds the condition with the acting
 * player's leader id. It then sets the condition on the slot and appends whatever the condition
 * returns for being added there. A null duration is passed to the condition as is.
 */
#nullable enable

using System.Collections.Generic;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class SetDamageSlotConditionScript : DuelActionBase
    {
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public readonly List<SlotEnum> slotEnums;
        
        public readonly int? duration;
        public readonly int damage;
        public readonly SlotFloorEffect slotFloorEffect;

        public SetDamageSlotConditionScript(PlayerNo playerNo, List<SlotEnum> slotEnums, int? duration, int damage, SlotFloorEffect slotFloorEffect): base(playerNo)
        {
            this.slotEnums = slotEnums;
            this.duration = duration;
            this.damage = damage;
            this.slotFloorEffect = slotFloorEffect;
        }

        public override bool Validate(Duel duel)
        {
            if(duel.DuelType.IsPvp())
            {
                return false;
            }
            if(duel.GetAIPlayer(playerNo) == null)
            {
                return false;
            }
            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            foreach (var slotEnum in slotEnums)
            {
                // Each slot gets its own id and condition object, and the id is registered before
                // the SetSlotCondition that uses it.
                var conditionId = duel.GetNextConditionId();
                executions.Add(new RegisterConditionId(conditionId));
                var leaderId = Duel.GetLeaderId(playerNo);
                var condition = new DamageOverTimeSlotCondition(leaderId, conditionId, duration, damage, slotFloorEffect);
                executions.Add(new SetSlotCondition(slotEnum, condition));
                executions.AddRange(condition.ProcessAddCondition(duel, slotEnum));
            }
            return executions;
        }
    }
}
