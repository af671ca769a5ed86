/*
 * A scenario condition met when the player's use-card records under the key DiscardCard hold more
 * than Count entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsDiscardCountGreaterThan : ICondition
    {
        [JsonProperty]
        public PlayerNo PlayerNo;

        [JsonProperty]
        public int Count;

        public bool Check(Duel duel)
        {
            Player player = duel.GetPlayer(PlayerNo);
            List<string> cardNames;
            {
                cardNames = new List<string>();
                cardNames.Add("DiscardCard");

            }
            var list = player.UseCardRecords.GetList(cardNames);

            // Strictly greater: with Count 0, one record is enough.
            return list.Count > Count;
        }
    }
}
