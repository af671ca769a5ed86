/*
 * Scenario condition that passes while the current wave's CheckWin reports a win.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsClearWave : ICondition
    {
        public bool Check(Duel duel)
        {
            return duel.Wave.CheckWin();
        }
    }
}
