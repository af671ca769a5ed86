namespace EvtaRel.Duel.Action
{
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using Execution;

    /// <summary>
    /// Removes the crystal from every slot that has one and reports each crystal as destroyed with
    /// its current count.
    /// </summary>
    public class ClearCosmicCubeScript : DuelActionBase
    {
        public ClearCosmicCubeScript(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            var allSlots = duel.Battlefield.GetSlots();

            foreach (var slot in allSlots.Values)
            {
                //獲取資源盒條件
                var resourceCondition = slot.GetResourceCondition();
                // Slots with no resource condition are skipped, so a board with no crystals
                // produces an empty list.
                if (resourceCondition != null)
                {
                    //如果有資源盒，就移除
                    executions.Add(new RemoveSlotCondition(slot.SlotEnum, resourceCondition.ConditionId));
                    // The drop uses the count from before the removal so the destroyed amount is
                    // right.
                    executions.Add(new DropCosmicCube(slot.SlotEnum, resourceCondition.ShardCount, DropCosmicCube.CubeState.Destroyed));
                }
            }

            return executions;
        }
    }
}
