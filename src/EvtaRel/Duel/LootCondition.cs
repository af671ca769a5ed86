/*
 * Places loot on a slot and hands it to the first character that enters. Adding the condition
 * queues a trigger and a DropLoot credited to the controller of the source. When an occupant is
 * found on entry, the condition removes itself and queues ConsumeLoot for the occupant's
 * controller. Recovery re-emits RecoverLoot with the same id and count. The base receives a null
 * duration.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using EvtaRel.Duel.Execution;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel
{
    public partial class LootCondition : SlotCondition
    {
        /// <summary>
        /// If no itemCount is given, it is 1.
        /// </summary>
        public LootCondition(int sourceId, int conditionId, string lootId, int itemCount = 1) : base(sourceId, conditionId, null) { LootId = lootId; ItemCount = itemCount; }
        [JsonProperty] public string LootId { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        [JsonProperty] public int ItemCount { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceId, this.ConditionId, slotEnum, ConditionStatus.Add));
            // The drop is attributed to whoever controls SourceId, not to the slot's occupant.
            executions.Add(new DropLoot(duel.GetController(this.SourceId), slotEnum, this.LootId, this.ItemCount));
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<IExecution> ProcessCharacterEnterSlot(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            var slot = duel.Battlefield.GetSlot(slotEnum);
            var character = slot.GetCharacter();
            // If the slot is empty, nothing is queued and the loot stays in place.
            if (character != null)
            {
                // The removal is queued before ConsumeLoot, so the condition is gone from the list
                // order before the loot is taken.
                executions.Add(new RemoveSlotCondition(slotEnum, this.ConditionId));
                executions.Add(new ConsumeLoot(character.Controller, slotEnum, this.LootId, this.ItemCount));
            }
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<IExecution> ProcessRecoverCondition(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            executions.Add(new RecoverLoot(slotEnum, this.LootId, this.ItemCount));
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            // Only the ids and the loot fields are copied. Turn counters start fresh on the clone.
            return new LootCondition(this.SourceId, this.ConditionId, this.LootId, this.ItemCount);
        }
    }
}
