/*
 * Scenario condition that passes while the current wave's CheckLose reports a loss.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsLoseWave : ICondition
    {
        public bool Check(Duel duel)
        {
            return duel.Wave.CheckLose();
        }
    }
}
