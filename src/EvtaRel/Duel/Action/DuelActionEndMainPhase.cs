/*
 * Ends the main phase for the turn player, whether the player chose to or ran out of time. Process
 * records which case it was in the player's TurnTimeout flag. It then moves to the next phase and
 * logs a TurnSkip as the player's last used action.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class DuelActionEndMainPhase : DuelActionBase
    {
        /// <summary>
        /// Marked for JSON so the timeout origin is kept when the action is serialized.
        /// </summary>
        [JsonProperty]
        private bool byTimeout;

        public DuelActionEndMainPhase(PlayerNo playerNo, bool byTimeout = false) : base(playerNo)
        {
            this.byTimeout = byTimeout;
        }

        public override bool Validate(Duel duel)
        {
            if (duel.TurnSide != this.playerNo)
            {
                return false;
            }

            if (duel.Phase != Phase.MainPhase)
            {
                return false;
            }

            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();

            // A timeout sets TurnTimeout and a normal end resets it; EndEveryTurnTriggerPhase
            // later reads this flag's count to choose an entry of TurnTimeTable when a PvP turn
            // timer starts.
            if (this.byTimeout)
            {
                executions.Add(new SetPlayerFlag(this.playerNo, PlayerFlag.TurnTimeout));
            }
            else
            {
                executions.Add(new ResetPlayerFlag(this.playerNo, PlayerFlag.TurnTimeout));
            }
            
            executions.Add(new SetPhase(this.playerNo, duel.Phase.GetNextPhase()));                    // SetPhase - EndTurnPhase
            var addUsedAction = new LastUsedAction(LastUsedActionType.TurnSkip);
            executions.Add(new AddUsedAction(this.playerNo, addUsedAction));   // AddUsedAction - LastUsedActionType.TurnSkip

            return executions;
        }
    }
}
