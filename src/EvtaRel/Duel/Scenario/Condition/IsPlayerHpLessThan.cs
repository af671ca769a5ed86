/*
 * Scenario condition that passes when the chosen player's HP is strictly below Hp; for example, Hp
 * 10 passes at 9 but not at 10.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsPlayerHpLessThan : ICondition
    {
        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo PlayerNo;
        [JsonProperty]
        public int Hp;

        public bool Check(Duel duel)
        {
            return duel.GetPlayer(PlayerNo).HP < Hp;
        }


    }
}
