/*
 * Scatters loot on random free slots outside PvP. Process gathers every unlocked slot with no
 * character and no existing LootCondition. For each of lootCount drops, it picks one candidate at
 * random without repeats and sets a new LootCondition there tied to the acting player's leader. It
 * stops early when the candidates run out.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class DropLootScript : DuelActionBase
    {
        [JsonProperty] private readonly string lootId;

        [JsonProperty] private readonly int lootCount;
        public DropLootScript(PlayerNo playerNo, string lootId, int lootCount) : base(playerNo) { this.lootId = lootId; this.lootCount = lootCount; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();

            var candidateSlotEnumList = new List<SlotEnum>();
            duel.Battlefield.ForEachSlot(slot =>
            {
                if (slot.IsLocked()) return;

                if (slot.GetCharacter() != null) return;

                if (slot.FindCondition<LootCondition>() == null)
                {
                    candidateSlotEnumList.Add(slot.SlotEnum);
                }
            });
            
            // count marks the end of the still-unpicked part of the candidate list.
            var count = candidateSlotEnumList.Count;
            for(int i = 0; i < lootCount; i++)
            {
                // Example: three candidates and a lootCount of 5 place three loots and then stop.
                if(count < 1) break;
                
                // A condition ID is reserved only for drops that go ahead.
                var lootCondition = new LootCondition(Duel.GetLeaderId(playerNo), duel.GetNextConditionId(), lootId);
                var randomIndex = Melvezo.RandomEx.Random.Next(count);
                var result = candidateSlotEnumList[randomIndex];
                var temp = candidateSlotEnumList[randomIndex];
                // Swapping the pick to position count - 1 and then shrinking count keeps that slot
                // out of later draws.
                candidateSlotEnumList[randomIndex] = candidateSlotEnumList[count - 1];
                candidateSlotEnumList[count - 1] = temp;
                count--;
                
                executions.AddRange(SlotConditionFactory.CreateSetSlotConditionExecution(duel, result, lootCondition));
            }

            return executions;
        }
    }
}
