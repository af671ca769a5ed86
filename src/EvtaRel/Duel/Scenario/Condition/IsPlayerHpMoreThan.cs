/*
 * The test is inclusive: it passes when the chosen player's HP is at least Hp, so Hp 10 passes at
 * 10.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsPlayerHpMoreThan : ICondition
    {
        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo PlayerNo;
        [JsonProperty]
        public int Hp;

        public bool Check(Duel duel)
        {
            return duel.GetPlayer(PlayerNo).HP >= Hp;
        }


    }
}
