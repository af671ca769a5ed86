/*
 * Marks every win objective of the current wave as skipped. With no current wave, execution
 * returns at once.
 */
namespace EvtaRel.Duel.Execution
{
    public class SkipWave : ExecutionBase
    {
        public override void Execute(Duel duel)
        {
            if (duel.Wave == null) return;

            foreach (Objective.IObjective objective in duel.Wave.ObjectiveToWin)
            {
                objective.SetSkip();
            }
        }
    }
}
