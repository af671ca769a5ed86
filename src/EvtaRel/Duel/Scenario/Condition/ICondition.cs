/*
 * Scenario condition that Check evaluates against a duel to give true or false.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public interface ICondition
    {
        bool Check(Duel duel);
    }
}
