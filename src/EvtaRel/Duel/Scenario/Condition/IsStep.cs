/*
 * Holds only when the duel's campaign step equals Step exactly.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsStep : ICondition
    {
        [JsonProperty]
        public int Step;

        public bool Check(Duel duel)
        {
            return duel.CampaignStep == Step;
        }
    }
}
