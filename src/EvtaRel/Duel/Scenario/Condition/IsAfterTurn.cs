/*
 * Met once the turn counted from 1 at CampaignStartTurn reaches Turn, inclusive.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsAfterTurn : ICondition
    {
        [JsonProperty]
        public int Turn;

        public bool Check(Duel duel)
        {
            return (duel.Turn - duel.CampaignStartTurn +1) >= Turn;
        }
    }
}
