namespace EvtaRel.Duel.Action
{
    using EvtaRel.Duel.Execution;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// 鎖住或解鎖某個節點
    /// </summary>
    public class ChangeSlotLockScript : DuelActionBase
    {
        [JsonProperty]
        private readonly SlotEnum slotEnum;

        [JsonProperty]
        private readonly bool locked;
        public ChangeSlotLockScript(PlayerNo playerNo, SlotEnum slotEnum, bool locked) : base(playerNo) { this.slotEnum = slotEnum; this.locked = locked; }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            var targetSlot = duel.Battlefield.GetSlot(this.slotEnum);
            // If the slot is already in the requested state, no executions are produced and
            // nothing happens twice.
            if (targetSlot.IsLocked() == this.locked)
            {
                //與想改變的狀態相同，所以直接返回空的執行緒列表。
                return executions;
            }
            if (this.locked)
            {
                // Locking goes through the shared lock helper, with -1 passed where no card is the
                // cause.
                executions.AddRange(DuelCalculator.CreateLockSlotExecution(duel, -1, targetSlot.SlotEnum));
            }
            else
            {
                // 找出鎖住Slot的條件並消除
                targetSlot.ForeachSlotCondition((slotCondition) =>
                {
                    switch (slotCondition)
                    {
                        case LockSlotCondition _:
                            executions.AddRange(SlotConditionFactory.CreateRemoveSlotConditionExecutions(
                                duel,
                                targetSlot.SlotEnum,
                                slotCondition.ConditionId
                            ));
                            break;
                    }
                });
            }
            return executions;
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }
    }
}
