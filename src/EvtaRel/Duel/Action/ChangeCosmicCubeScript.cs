namespace EvtaRel.Duel.Action
{
    using EvtaRel.Duel.Execution;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// 變更某個節點上的源晶體數量，數量為0時移除源晶體
    /// </summary>
    public class ChangeCosmicCubeScript : DuelActionBase
    {
        [JsonProperty]
        private readonly SlotEnum slotEnum;

        [JsonProperty]
        private readonly int shardCount;
        public ChangeCosmicCubeScript(PlayerNo playerNo, SlotEnum slotEnum, int shardCount) : base(playerNo) { this.slotEnum = slotEnum; this.shardCount = shardCount; }

        /// <summary>
        /// Three cases: an existing crystal with count 0 is removed, an existing crystal with
        /// another count is overwritten, and an empty slot gets a new crystal only when the count
        /// is above 0.
        /// </summary>
        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            var targetSlot = duel.Battlefield.GetSlot(this.slotEnum);

            //檢查要變更的Slot上有沒有源晶體
            var resourceCondition = targetSlot.GetResourceCondition();

            if (resourceCondition != null)
            {
                //如果傳進來的值是0 表示這個Slot上的源晶體要被移除

                if (this.shardCount == 0)
                {
                    // The condition is removed before the drop is reported, and the drop uses the
                    // old count so the destroyed amount matches what was on the slot.
                    executions.Add(new RemoveSlotCondition(this.slotEnum, resourceCondition.ConditionId));
                    executions.Add(new DropCosmicCube(this.slotEnum, resourceCondition.ShardCount, DropCosmicCube.CubeState.Destroyed));
                }
                else
                {
                    executions.Add(new SetCosmicCubeConditionCount(this.slotEnum, resourceCondition.ConditionId, this.shardCount, true));
                }
            }
            else
            {
                // With no crystal on the slot, a count of 0 or below produces no executions.
                if (this.shardCount > 0)
                {
                    //這個Slot沒有源晶體，新增源晶體條件

                    var conditionID = duel.GetNextConditionId();
                    // The new condition is given the next id from the duel so it cannot collide
                    // with ids already on the board.
                    var newSlotCondition = new CosmicCubeCondition(-1, conditionID, this.shardCount, true, DropCosmicCube.CubeState.Dropped);
                    executions.Add(new SetSlotCondition(this.slotEnum, newSlotCondition));
                    // The condition is set on the slot before its add-time executions are
                    // appended, so those executions run against a slot that already holds it.
                    executions.AddRange(newSlotCondition.ProcessAddCondition(duel, this.slotEnum));
                }
            }

            return executions;
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }
    }
}
