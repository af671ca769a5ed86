/*
 * Drops a cosmic cube on one fixed slot. Validate admits it only outside PvP, and only when that
 * slot has no character, holds no resource and is not locked. Process relies on those checks and
 * reserves a condition ID. It then sets the cube condition, appends the executions the condition
 * raises when added, and sets the AlreadyDropResource flag.
 */
using EvtaRel.Duel.Execution;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using static Melvezo.RandomEx;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class DropCosmicCubeScript : DuelActionBase
    {
        [JsonProperty]
        readonly SlotEnum slotEnum;
        
        [JsonProperty]
        readonly int shardCount;
        public DropCosmicCubeScript(PlayerNo playerNo, SlotEnum slotEnum, int shardCount) : base(playerNo) { this.slotEnum = slotEnum; this.shardCount = shardCount; }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override bool Validate(Duel duel)
        {
            Slot slot;
            
            if (!duel.DuelType.IsPvp())
            {
                // The slot is fetched only in non-PvP duels; PvP returns false before any slot
                // lookup.
                slot = duel.Battlefield.GetSlot(slotEnum);
            }
            else
            {
                //Pvp
                return false;
            }

            // Each blocking case returns false on its own, checked in the order character,
            // resource, lock.
            if (slot.GetCharacter() != null)
            {
                return false;
            }

            if (slot.HasResource())
            {
                return false;
            }

            if (slot.IsLocked())
            {
                return false;
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override List<IExecution> Process(Duel duel)
        {
            var executionList = new List<IExecution>();
            int conditionId = duel.GetNextConditionId();

            // Example: shardCount 0 uses the calculator's count for this player and turn, while
            // shardCount 4 uses 4 directly.
            int currentShardCount = shardCount != 0 ? shardCount : DuelCalculator.GetCurrentShardCount(duel, playerNo, duel.Turn);
            CosmicCubeCondition condition = new CosmicCubeCondition(-1, conditionId, currentShardCount,false, DropCosmicCube.CubeState.Dropped);
            executionList.Add(new SetSlotCondition(slotEnum, condition));
            executionList.AddRange(
                                    condition.ProcessAddCondition(
                                    duel,
                                    slotEnum));
            executionList.Add(new SetDuelFlag(DuelFlag.AlreadyDropResource, true));

            return executionList;
        }
    }
}
