/*
 * A scenario condition met when the player's ResourceCount is strictly above Resource; with
 * Resource 3, it needs 4 or more.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsResourceGreaterThan : ICondition
    {
        [JsonProperty]
        public PlayerNo PlayerNo;

        [JsonProperty]
        public int Resource;

        public bool Check(Duel duel)
        {
            Player player = duel.GetPlayer(PlayerNo);

            return player.ResourceCount > Resource;
        }
    }
}
