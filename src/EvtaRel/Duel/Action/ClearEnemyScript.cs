namespace EvtaRel.Duel.Action
{
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using Execution;

    /// <summary>
    /// 消除敵方玩家在場上的卡牌
    /// </summary>
    public class ClearEnemyScript : DuelActionBase
    {
        /// <summary>
        /// playerNo names the side whose cards are removed, not the side that runs the action.
        /// </summary>
        public ClearEnemyScript(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            //清除Slot上角色
            duel.Battlefield.ForEachCharacter((slot, character) =>
            {
                //清除敵方玩家的卡牌
                if (character.Controller == this.playerNo)
                {
                    // The shared removal helper is used, with null passed for the cause.
                    executions.AddRange(
                        DuelCalculator.CreateRemoveCharacterExecutions(
                            duel,
                            character,
                            null
                        )
                    );
                }
            });
            return executions;
        }
    }
}
