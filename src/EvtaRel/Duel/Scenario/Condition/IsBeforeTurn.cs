/*
 * Met while the turn counted from 1 at CampaignStartTurn is at most Turn, inclusive.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsBeforeTurn : ICondition
    {
        [JsonProperty]
        public int Turn;

        public bool Check(Duel duel)
        {
            return (duel.Turn - duel.CampaignStartTurn + 1) <= Turn;
        }
    }
}
