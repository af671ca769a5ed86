/*
 * A scenario condition met only when the player's ResourceCount is exactly equal to Resource.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsResourceCount : ICondition
    {
        [JsonProperty]
        public PlayerNo PlayerNo;

        [JsonProperty]
        public int Resource;

        public bool Check(Duel duel)
        {
			Player player = duel.GetPlayer(PlayerNo);

			return player.ResourceCount == Resource;
        }
    }
}
