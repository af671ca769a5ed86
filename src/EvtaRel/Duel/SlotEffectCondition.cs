/*
 * Applies a floor effect to a slot for the condition's duration. Adding it queues
 * SetSlotEffectScript with the stored effect and, unlike its sibling conditions, no trigger
 * execution. Removal checks the slot's other conditions and resets the floor to Normal only when
 * no other DamageOverTimeSlotCondition or SlotEffectCondition remains.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using EvtaRel.Duel.Execution;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel
{
    /// <summary>
    /// 「〔地形効果付与〕」
    /// </summary>
    public class SlotEffectCondition : SlotCondition
    {
        public readonly SlotFloorEffect SlotFloorEffect;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SlotEffectCondition(int sourceId, int conditionId, int? duration, SlotFloorEffect slotFloorEffect)
            : base(sourceId, conditionId, duration, ConditionType.Normal)
        {
            this.SlotFloorEffect = slotFloorEffect;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            executions.Add(new SetSlotEffectScript(new List<SlotEnum>() { slotEnum }, this.SlotFloorEffect));
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<IExecution> ProcessRemoveCondition(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            var slot = duel.Battlefield.GetSlot(slotEnum);
            var hasSlotFloorEffect = false;
            // Conditions are told apart by ConditionId, so a condition sharing this id counts as
            // this one and is ignored. Both branches set the same flag.
            slot.ForeachSlotCondition((slotCondition) =>
            {
                if (slotCondition is DamageOverTimeSlotCondition && slotCondition.ConditionId != this.ConditionId)
                {
                    hasSlotFloorEffect = true;
                }
                else if (slotCondition is SlotEffectCondition && slotCondition.ConditionId != this.ConditionId)
                {
                    hasSlotFloorEffect = true;
                }
            });
            if (hasSlotFloorEffect == false)
            {
                // When another floor-setting condition remains, the floor is left as it is, and
                // that condition's effect is not reapplied here.
                executions.Add(new SetSlotEffectScript(new List<SlotEnum>() { slotEnum }, SlotFloorEffect.Normal));
            }

            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            SlotEffectCondition clone = new SlotEffectCondition(this.SourceId, this.ConditionId, this.Duration, this.SlotFloorEffect);
            clone.ElapsedTurn = this.ElapsedTurn;
            // Only ElapsedTurn is copied onto the clone. ProcessTurn is left as the base
            // constructor sets it.
            return clone;
        }
    }
}
