/*
 * Drops one cosmic cube on the first free slot from a candidate list outside PvP. Process scans
 * the list in order and picks the first slot with no character and zero resource. For that slot it
 * reserves a condition ID, sets the cube condition and appends the executions the condition raises
 * when added. It then marks the duel as having dropped a resource.
 */
using EvtaRel.Duel.Execution;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class DropCosmicCubeAtEmptySlotScript : DuelActionBase
    {
        [JsonProperty]
        readonly List<SlotEnum> slotEnumList;
        [JsonProperty]
        readonly int shardCount;

        /// <summary>
        /// shardCount_ defaults to 0, which makes Process derive the count from the calculator for
        /// the current turn.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public DropCosmicCubeAtEmptySlotScript(PlayerNo playerNo, List<SlotEnum> slotEnumList, int shardCount_ = 0) : base(playerNo)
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
            var executionList = new List<IExecution>();
            SlotEnum? targetSlotEnum = null;
            foreach (var eachSlotEnum in slotEnumList)
            {
                var slot = duel.Battlefield.GetSlot(eachSlotEnum);
                // Example: for [A, B, C] with a character on A and B empty, B is taken and C is
                // never checked.
                if(slot.GetCharacter() == null && slot.GetResource() == 0)
                {
                    targetSlotEnum = eachSlotEnum;
                    break;
                }
            }

            // When no slot qualifies, the list comes back empty and the AlreadyDropResource flag
            // stays unset.
            if(targetSlotEnum != null)
            {
                int conditionId = duel.GetNextConditionId();
                int currentShardCount = shardCount != 0 ? shardCount : DuelCalculator.GetCurrentShardCount(duel, playerNo, duel.Turn);
                SlotEnum slotEnum = targetSlotEnum.Value;
                CosmicCubeCondition condition = new CosmicCubeCondition(-1, conditionId, currentShardCount,false, DropCosmicCube.CubeState.Dropped);
                executionList.Add(new SetSlotCondition(slotEnum, condition));
                executionList.AddRange(
                                        condition.ProcessAddCondition(duel, slotEnum));
                executionList.Add(new SetDuelFlag(DuelFlag.AlreadyDropResource, true));
            }


            return executionList;
        }
    }
    
}
