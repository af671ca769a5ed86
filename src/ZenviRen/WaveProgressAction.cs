/*
 * Checks the current wave's win and lose objectives and queues the executions that follow from
 * them. Validate allows the action only while a wave exists and has not ended. Process updates the
 * objectives, queues an EndWave when either side's wave ends, and refreshes the progress text
 * whenever an objective changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using static EvtaRel.Duel.Duel;
using EvtaRel.Duel.Execution;
using EvtaRel.Duel.Objective;

namespace ZenviRen
{
    internal class WaveProgressAction : DuelActionBase
    {
        public WaveProgressAction(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override bool Validate(Duel duel)
        {
            return duel.Wave != null && !duel.Wave.IsEndWave;
        }
        public override List<IExecution> Process(Duel duel)
        {
            List<IExecution> list = new List<IExecution>();
            bool updated   = false;
            // Each flag starts true only when its list is non-empty. An objective found not ended
            // before its update clears the flag, and the updated objective's end state can set it
            // again.
            bool isWinWave = duel.Wave.ObjectiveToWin.Count != 0;
            bool isLoseWave = duel.Wave.ObjectiveToLose.Count != 0;
            foreach (IObjective objective in duel.Wave.ObjectiveToWin)
            {
                if (!objective.IsEndWave()) isWinWave = false;
                if (objective.Update(duel))
                {
                    updated = true;
                    if (objective.IsEndWave()) isWinWave = true;
                    // Stops at the first objective whose Update reports a change, so later
                    // objectives are neither updated nor counted in this pass.
                    break;
                }
            }
            foreach (IObjective objective in duel.Wave.ObjectiveToLose)
            {
                if (!objective.IsEndWave()) isLoseWave = false;
                if (objective.Update(duel))
                {
                    updated = true;
                    if (objective.IsEndWave()) isLoseWave = true;
                    break;
                }
            }
            // An ended wave queues EndWave with the win flag. A won wave also queues the return to
            // TurnBeginPhase.
            if( isWinWave || isLoseWave )
            {
                list.Add(new EndWave(duel.Wave.No, isWinWave));
                if (isWinWave) list.Add(new SetPhase(duel.MyPlayerNo, Phase.TurnBeginPhase));
            }
            if (updated)
            {
                // A WaveTurn of 0 is shown as "1".
                string turnString = String.Format("{0}", Math.Max(duel.WaveTurn, 1));
                StringBuilder sb = new StringBuilder();
                StringBuilder loseBld = new StringBuilder();
                foreach (IObjective objective in duel.Wave.ObjectiveToWin)
                {
                    // Progress text is rebuilt from every objective, one line each, not only from
                    // the one that changed.
                    sb.AppendLine(objective.GetProgress());
                }
                foreach (IObjective objective in duel.Wave.ObjectiveToLose)
                {
                    loseBld.AppendLine(objective.GetProgress());
                }
                list.Add(new UpdateWaveProgress(turnString, sb.ToString(), loseBld.ToString()));
            }
            return list;
        }
    }
}
