/*
 * Ends the draw phase for the turn player, accepted only from the player whose turn it is while
 * the phase is DrawPhase. Unless auto-draw is disabled, Process draws cards up to the hand's
 * post-draw limit and then clears the hand replace flag. In every case it finishes by advancing to
 * the next phase.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using System;

namespace EvtaRel.Duel.Action
{
    public class DuelActionEndDrawPhase : DuelActionBase
    {
        public DuelActionEndDrawPhase(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override bool Validate(Duel duel)
        {
            if (duel.TurnSide != this.playerNo)
            {
                return false;
            }

            if (duel.Phase != Phase.DrawPhase)
            {
                return false;
            }

            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();

            var player = duel.GetPlayer(this.playerNo);
            // The duel-wide flag and the player flag must both be absent; either one skips the
            // draws and the flag removal, leaving only the phase change.
            if (duel.Flags.Contains(DuelFlag.DisableAutoDraw) == false && player.HasFlag(PlayerFlag.DisableAutoDraw) == false)
            {
                var drawCardExecutions = new List<IExecution>();

                var hand = player.GetHand();

                // Fills the hand to MaxHandAfterDraw, so a limit of 5 with 3 in hand draws 2; a
                // full hand gives 0 or less, and CreateDrawCardExecutions receives that value as
                // it is.
                var drawCount = hand.MaxHandAfterDraw - hand.Count;

                drawCardExecutions.AddRange(DuelCalculator.CreateDrawCardExecutions(duel, this.playerNo, drawCount, false));                

                // The replace flag is removed only after the draws, and only in the auto-draw
                // branch.
                drawCardExecutions.Add(new RemoveHandCardReplaceFlag(this.playerNo));

                executions.AddRange(drawCardExecutions);
            }

            // The phase change comes last, after any draws.
            executions.Add(new SetPhase(this.playerNo, duel.Phase.GetNextPhase()));

            return executions;
        }
    }
}
