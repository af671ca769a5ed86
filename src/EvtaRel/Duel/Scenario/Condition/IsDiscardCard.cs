/*
 * Scenario condition that passes when the chosen player's UseCardRecords list under the
 * "DiscardCard" key holds CardName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsDiscardCard : ICondition
    {
        [JsonProperty]
        public PlayerNo playerNo;
        [JsonProperty]
        public string CardName;
        public bool Check(Duel duel)
        {
            var keys = new List<string>(){ "DiscardCard" };
            var player = duel.GetPlayer(playerNo);
            var result = player.UseCardRecords.GetList(keys);

            // The recorded strings are matched whole against CardName.
            return result.Contains(this.CardName);
        }
    }
}
