/*
 * Places a cosmic cube condition on one fixed slot for the acting player outside PvP. Process
 * reserves a fresh condition ID from the duel and resolves the shard count. It then emits the
 * slot-condition set, followed by the executions the condition produces when it is added. Unlike
 * the drop scripts, it passes true as the fourth constructor argument and does not raise the
 * AlreadyDropResource flag.
 */
using EvtaRel.Duel.Execution;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class CreateCosmicCubeScript : DuelActionBase
    {
        [JsonProperty]
        readonly SlotEnum slotEnum;
        [JsonProperty]
        readonly int shardCount;
        public CreateCosmicCubeScript(PlayerNo playerNo, SlotEnum slotEnum, int shardCount) : base(playerNo) { this.slotEnum = slotEnum; this.shardCount = shardCount; }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override List<IExecution> Process(Duel duel)
        {
            var executionList = new List<IExecution>();
            int conditionId = duel.GetNextConditionId();

            // A shardCount of 0 means none was given, so the count comes from the calculator for
            // this player and the current turn; a value such as 3 is used as is.
            int currentShardCount = shardCount != 0 ? shardCount : DuelCalculator.GetCurrentShardCount(duel, playerNo, duel.Turn);

            CosmicCubeCondition condition = new CosmicCubeCondition(-1, conditionId, currentShardCount, true, DropCosmicCube.CubeState.Dropped);
            executionList.Add(new SetSlotCondition(slotEnum, condition));
            executionList.AddRange(
                                    condition.ProcessAddCondition(
                                    duel,
                                    slotEnum));
            
            return executionList;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }
    }
}
