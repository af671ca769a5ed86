/*
 * Starts a campaign step. It records the step and the turn the step starts on, clears the last
 * used event card when the turn side differs from this player, and clears every player's action
 * log.
 */
using System;

namespace EvtaRel.Duel.Execution
{
    class SetStepAndPhase : ExecutionBase
    {
        public override void Execute(Duel duel)
        {
            duel.CampaignStep = step;
            // The turn is raised to at least 1, and one more is added when Player2 is the turn
            // side; for example, turn 0 on Player2's side gives 2.
            duel.CampaignStartTurn = Math.Max(duel.Turn, 1);
            if (duel.TurnSide == PlayerNo.Player2)
            {
                duel.CampaignStartTurn += 1;
            }

            if (duel.TurnSide != this.playerNo)
            {
                duel.LastUsedEventCardInfo = null;
            }
            duel.ForeachPlayer((player) => player.ActionLogList.Clear());
        }


        [Newtonsoft.Json.JsonConstructor]
        public SetStepAndPhase(PlayerNo playerNo_, int step_)
        {
            this.playerNo = playerNo_;
            this.step = step_;
        }

        [Newtonsoft.Json.JsonProperty]
        private readonly PlayerNo playerNo;
        [Newtonsoft.Json.JsonProperty]
        private readonly int step;
    }
}
