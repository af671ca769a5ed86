/*
 * Ends the every-turn trigger phase for the turn player by advancing to the next phase. In PvP
 * duels it also starts a turn timer whose length depends on how many times the player has timed
 * out.
 */
using EvtaRel.Duel.Execution;
using System;
using System.Collections.Generic;

namespace EvtaRel.Duel.Action
{
    class EndEveryTurnTriggerPhase : DuelActionBase
    {
        public EndEveryTurnTriggerPhase(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override bool Validate(Duel duel)
        {
            if (duel.TurnSide != this.playerNo)
            {
                return false;
            }

            if (duel.Phase != Phase.EveryTurnTriggerPhase)
            {
                return false;
            }

            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {

            var executions = new List<IExecution>();
            
            // The phase change is queued before the timer starts.
            executions.Add(new SetPhase(this.playerNo, duel.Phase.GetNextPhase()));

            // 타이머 제한을 시작한다
            if (duel.DuelType.IsPvp() == true)
            {
                var flagCount = duel.GetPlayer(playerNo).GetFlagCount(PlayerFlag.TurnTimeout);
                // The timeout count is capped at the table's last index, so with 3 entries a count
                // of 0 uses entry 0 and a count of 5 uses entry 2; an empty table gives index -1,
                // so the table needs at least one entry.
                var timerIndex = Math.Min(flagCount, duel.TurnTimeTable.Count - 1);
                var turnTime = duel.TurnTimeTable[timerIndex];
                // The deadline is the current UTC time plus turnTime seconds, and the seconds
                // value is passed along with it.
                executions.Add(new StartTurnTimer(DateTime.UtcNow + TimeSpan.FromSeconds(turnTime), turnTime));
            }

            return executions;
        }
    }
}
