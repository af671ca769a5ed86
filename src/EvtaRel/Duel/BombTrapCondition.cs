/*
 * Defines a trap placed on a battlefield slot. It damages a character found in the slot when one
 * enters, and it disappears without dealing damage when the slot itself is hit. Each handler
 * builds and returns a list of IExecution objects instead of changing the duel directly, so the
 * caller decides when to apply them. Placing a bomb trap where one is already reported removes
 * both the new one and the one found, and recovery cannot end it.
 */
using Newtonsoft.Json;
using EvtaRel.Duel.Execution;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel;

namespace EvtaRel.Duel
{
    public class BombTrapCondition : SlotCondition
    {
        /// <summary>
        /// The field is serialized although private, so a restored duel keeps the damage amount,
        /// and Clone also passes it on.
        /// </summary>
        [JsonProperty]
        private readonly int damage;

        /// <summary>
        /// The base receives null and the Trap type, and damage is the amount dealt to an entering
        /// character.
        /// </summary>
        [ MethodImpl( MethodImplOptions.NoInlining ) ]
        public BombTrapCondition(int sourceId, int conditionId, int damage) : base(sourceId, conditionId, null, ConditionType.Trap)
        {
            this.damage = damage;
        }

        [ MethodImpl( MethodImplOptions.NoInlining ) ]
        public override List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();

            // Add Execution : Condition Trigger
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceId, this.ConditionId, slotEnum, ConditionStatus.Add));

            // check trap
            var slot = duel.Battlefield.GetSlot(slotEnum);
            // Looks for a bomb trap already on the target slot; when none is found, only the Add
            // trigger is returned.
            var trap = slot.GetSlotCondition<BombTrapCondition>();
            if (trap != null)
            {
                // When a trap is found, a Remove trigger for this condition, its removal from the
                // slot and the removal executions for the found trap follow the Add trigger, in
                // that order.
                executions.AddRange(this.ProcessRemoveCondition(duel, slotEnum));

                // Add Execution : Remove Slot Condition
                executions.Add(new RemoveSlotCondition(slotEnum, ConditionId));

                executions.AddRange(SlotConditionFactory.CreateRemoveSlotConditionExecutions(duel, slotEnum, trap.ConditionId));
            }
            
            return executions;
        }

        [ MethodImpl( MethodImplOptions.NoInlining ) ]
        public override List<IExecution> ProcessCharacterEnterSlot(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            var slot = duel.Battlefield.GetSlot(slotEnum);
            var character = slot.GetCharacter();
            // An empty slot yields an empty list and the trap stays armed; otherwise the removal
            // executions come before the damage executions in the list.
            if (character != null)
            {
                // Add Execution : Slot Condition - Delete, Remove
                executions.AddRange(SlotConditionFactory.CreateRemoveSlotConditionExecutions(duel, slotEnum, this.ConditionId));

                // Add Executions : Damage(Slot Damage) - Character 
                executions.AddRange(DuelCalculator.CreateDamageExecutions(duel, SourceId, character.CardId, 
                damage, true, AttackedType.SlotDamage, true));
            }
            return executions;
        }

        [ MethodImpl( MethodImplOptions.NoInlining ) ]
        public override List<IExecution> ProcessSlotDamage(Duel duel, SlotEnum slotEnum)
        {
            // Slot damage removes the trap but deals no damage to anyone.
            var executions = new List<IExecution>();
            // Add Execution : Slot Condition - Delete, Remove
            executions.AddRange(SlotConditionFactory.CreateRemoveSlotConditionExecutions(duel, slotEnum, this.ConditionId));
            return executions;
        }

        [ MethodImpl( MethodImplOptions.NoInlining ) ]
        public override List<IExecution> ProcessRemoveCondition(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            // Add Execution : Condition Trigger
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceId, this.ConditionId, slotEnum, ConditionStatus.Remove));
            return executions;
        }

        // this condition can`t recover
        [ MethodImpl( MethodImplOptions.NoInlining ) ]
        public override List<IExecution> ProcessRecoverCondition(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            // Sends the Add status again instead of removing anything, so a recover effect leaves
            // the trap in place.
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceId, this.ConditionId, slotEnum, ConditionStatus.Add));
            return executions;
        }

        [ MethodImpl( MethodImplOptions.NoInlining ) ]
        public override object Clone()
        {
            var clone = new BombTrapCondition(this.SourceId, this.ConditionId, this.damage);
            return clone;
        }
    }
}
