namespace EvtaRel.Duel.Action
{
    using EvtaRel.Duel.Execution;
    using System.Collections.Generic;

    /// <summary>
    /// 清除雙方玩家場上卡牌
    /// </summary>
    public class ClearBattlefieldScript : DuelActionBase
    {
        public ClearBattlefieldScript(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            // Characters of both players are removed, whichever player the action is built for.
            var executions = new List<IExecution>();
            //清除Slot上角色
            duel.Battlefield.ForEachCharacter((slot, character) =>
            {
                // Each character is removed before its area conditions are cleared, and that
                // happens for every card in turn.
                executions.Add(new RemoveCharacter(character.CardId, slot.SlotEnum));
                //清除區域條件
                executions.AddRange(duel.Battlefield.CreateRemoveAreaConditionExecution(character.CardId));
                // Tokens are not returned to the card library because they have no card to go back
                // to.
                if (!character.IsToken)
                {
                    // 如果角色不是Token，進卡牌表
                    executions.Add(new AddCardToLibrary(character.Owner, character.CardId));
                }
            });

            //清除各Slot上的效果
            duel.Battlefield.ForEachSlot(slot =>
            {
                // Only lock and bomb-trap conditions are removed; resource crystals and other slot
                // conditions stay on the board.
                slot.ForeachSlotCondition((slotCondition) =>
                {
                    switch (slotCondition)
                    {
                        case LockSlotCondition _:
                        case BombTrapCondition _:
                            executions.AddRange(SlotConditionFactory.CreateRemoveSlotConditionExecutions(
                                duel,
                                slot.SlotEnum,
                                slotCondition.ConditionId
                            ));
                            break;
                    }
                });
            });

            //Wave數大於0時清除源石節點的無限輪迴次數
            if (duel.Wave != null)
            {
                // Wave slot conditions are not removed; an execution is added only to refresh the
                // displayed count for each matching id on each slot.
                duel.Battlefield.ForEachSlot(slot =>
                {
                    foreach (int id in duel.Wave.SlotConditionID)
                    {
                        //如果節點上有對應條件 須增加更新狀態顯示的執行緒
                        if (slot.FindConditionById(id) != null)
                        {
                            executions.Add(new UpdateNoticeCount(this.playerNo, slot.SlotEnum, id));
                        }
                    }
                });
            }

            // One slot match with empty sets runs after all removals so it sees the cleared board.
            executions.Add(SlotMatch.Create(
                duel,
                new HashSet<SlotEnum>(),
                new HashSet<SlotEnum>()
            ));
            return executions;
        }
    }
}
