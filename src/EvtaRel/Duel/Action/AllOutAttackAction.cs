/*
 * Player action that resolves attacks for the acting player's battle line and then advances the
 * phase. Validate allows it only on the player's own main phase with at least one matched slot.
 * Process returns executions in a fixed order: the battle line attacks first, then the phase
 * change unless DuelFlag.DisableEndPhase is set. In campaign stage duels only, it ends with
 * setting the balance break flag for the acting side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel.Action
{
    public class AllOutAttackAction : DuelActionBase
    {
        public AllOutAttackAction(PlayerNo playerNo) : base(playerNo) { }
        /// <summary>
        /// Allowed only in the player's own main phase and only when the player has at least one slot
        /// matched by GetMatchedSlots.
        /// </summary>
        public override bool Validate(Duel duel)
        {
            if (duel.TurnSide != playerNo) return false;
            if (duel.Phase != Phase.MainPhase) return false;
            var characterSlots = DuelCalculator.GetMatchedSlots(duel, playerNo, true, true, true);
            if (characterSlots.Count <= 0) return false;
            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            executions.AddRange(DuelCalculator.CreateBattleLineAttackExecutions(duel, playerNo));
            if (!duel.HasFlag(DuelFlag.DisableEndPhase))
            {
                executions.Add(new SetPhase(playerNo, duel.Phase.GetNextPhase()));
            }

            if (duel.DuelType == DuelParameter.DuelType.CampaignStage)
            {
                // The player1 flag is chosen when the actor is MyPlayerNo, and the player2 flag
                // for any other actor.
                executions.Add(new SetDuelFlag(playerNo == duel.MyPlayerNo ? DuelFlag.player1_EnableBalanceBreak : DuelFlag.player2_EnableBalanceBreak, true));
            }

            return executions;
        }
    }
}
