/*
 * Scenario condition that reads the player's leader damage from UseCardRecords under the single
 * key "LeaderDamaged" and compares it against a threshold.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsLeaderDamamgedGreaterThan : ICondition
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public PlayerNo PlayerNo;
        [JsonProperty] public int Damage;

        public bool Check(Duel duel)
        {
            var player = duel.GetPlayer(PlayerNo);
            List<string> list = new List<string> { "LeaderDamaged" };
            var leaderDamage= player.UseCardRecords.Get(list);
            // The comparison is strict: with Damage 3, a recorded 3 fails and a recorded 4 passes.
            return leaderDamage > Damage;
        }
    }
}
