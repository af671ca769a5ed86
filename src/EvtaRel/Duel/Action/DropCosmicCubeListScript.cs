/*
 * Drops a cosmic cube on every free slot of a list outside PvP. Each slot with no character and
 * zero resource gets its own condition ID, its own cube condition and the executions that
 * condition raises when added. The AlreadyDropResource flag is set once at the end if at least one
 * cube was placed.
 */
using EvtaRel.Duel.Execution;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class DropCosmicCubeListScript : DuelActionBase
    {
        [JsonProperty]
        readonly List<SlotEnum> slotEnumList;
        [JsonProperty]
        readonly int shardCount;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public DropCosmicCubeListScript(PlayerNo playerNo, List<SlotEnum> slotEnumList, int shardCount_ = 0) : base(playerNo)
        {
            this.slotEnumList = slotEnumList;
            shardCount = shardCount_;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override List<IExecution> Process(Duel duel)
        {
            bool isAlreadyDroppedResource = false;
            var executionList = new List<IExecution>();
            foreach (var slotEnum in slotEnumList)
            {
                var slot = duel.Battlefield.GetSlot(slotEnum);
                if(slot.GetCharacter() == null && slot.GetResource() == 0)
                {
                    int conditionId = duel.GetNextConditionId();
                    // When shardCount is 0 the count is recomputed for each slot, so each cube
                    // gets the calculator's value for this player and turn.
                    int currentShardCount = shardCount != 0 ? shardCount : DuelCalculator.GetCurrentShardCount(duel, playerNo, duel.Turn);
                    CosmicCubeCondition condition = new CosmicCubeCondition(-1, conditionId, currentShardCount, false, DropCosmicCube.CubeState.Dropped);
                    executionList.Add(new SetSlotCondition(slotEnum, condition));
                    executionList.AddRange(
                                            condition.ProcessAddCondition(duel, slotEnum));
                    // Example: with [A, B, C] and only A and C free, two cubes are placed, each
                    // with a separately reserved condition ID, and the flag is added once.
                    isAlreadyDroppedResource = true;
                }
            }

            if (isAlreadyDroppedResource)
            {
                // Added after all cube executions, so the flag comes last in the list.
                executionList.Add(new SetDuelFlag(DuelFlag.AlreadyDropResource, true));
            }

            return executionList;
        }
    }
}
