/*
 * Counts turns from the campaign start turn as 1: start 4 and current 6 give 6 - 4 + 1 = 3.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsTurn : ICondition
    {
        [JsonProperty]
        public int Turn;

        public bool Check(Duel duel)
        {
            return duel.Turn - duel.CampaignStartTurn + 1 == Turn;
        }
    }
}
