/*
 * Drops a cube holding a number of shards on a slot and turns those shards into resource for the
 * first character that enters the slot. When the condition is added, it queues a trigger execution
 * and then a DropCosmicCube built from ShardCount, DropState and CreateImmediately. When an
 * occupant is found on entry, it raises the controller's resource, removes this condition, and
 * drops the cube again in the Consumed state. Clone keeps only the ids and the shard count.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using EvtaRel.Duel.Execution;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel
{
    public partial class CosmicCubeCondition : SlotCondition
    {
        [JsonProperty] public int ShardCount { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        [JsonProperty] public bool CreateImmediately { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        [JsonProperty] public DropCosmicCube.CubeState DropState { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// The isRemoveWhenDestoryed argument is stored in CreateImmediately, and the base receives
        /// a null duration.
        /// </summary>
        public CosmicCubeCondition(int sourceId, int conditionId, int shardCount, bool isRemoveWhenDestoryed, DropCosmicCube.CubeState cubeState) : base(sourceId, conditionId, null) { ShardCount = shardCount; CreateImmediately = isRemoveWhenDestoryed; DropState = cubeState; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceId, this.ConditionId, slotEnum, ConditionStatus.Add));
            executions.Add(new DropCosmicCube(slotEnum, this.ShardCount, this.DropState, this.CreateImmediately));
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<IExecution> ProcessCharacterEnterSlot(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();

            var slot = duel.Battlefield.GetSlot(slotEnum);
            var character = slot.GetCharacter();
            // If the slot is empty, the list comes back empty and the condition stays on the slot.
            if (character != null)
            {
                var playerNo = character.Controller;
                var player = duel.GetPlayer(playerNo);
                // The new total is capped at the maximum, and a count already at or above the
                // maximum is left unchanged. For example, with shards 4 and max 10, resource 3
                // becomes 7 and resource 8 becomes 10.
                var resource = player.ResourceCount < player.MaxResourceCount ? Math.Min(player.ResourceCount + this.ShardCount, player.MaxResourceCount) : player.ResourceCount;
                var isTargetCharacter = DuelCalculator.IsBattleLineAttackContainsTargetCharacter(duel, playerNo, character.CardId, true, true, true);
                // Both the capped total and the raw shard count are passed, together with the slot
                // as an int and whether the character is among the battle-line attack targets.
                executions.Add(new SetPlayerResourceCount(playerNo, resource, this.ShardCount, (int)slotEnum, isTargetCharacter));
                // ため込み解除
                executions.Add(new RemoveSlotCondition(slotEnum, this.ConditionId));
                // Consumption uses a fixed Consumed state with false, rather than the stored
                // DropState and CreateImmediately.
                executions.Add(new DropCosmicCube(slotEnum, this.ShardCount, DropCosmicCube.CubeState.Consumed, false));
            }
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            // The clone always gets CreateImmediately false and DropState Dropped, whatever this
            // instance holds.
            var clone = new CosmicCubeCondition(this.SourceId, this.ConditionId, this.ShardCount, false, DropCosmicCube.CubeState.Dropped);
            return clone;
        }
    }
}
