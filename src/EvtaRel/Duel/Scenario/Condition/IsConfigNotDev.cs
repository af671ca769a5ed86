/*
 * A scenario condition whose Check returns true for any duel.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsConfigNotDev : ICondition
    {
        public bool Check(Duel duel)
        {
			return true;
        }
    }
}
