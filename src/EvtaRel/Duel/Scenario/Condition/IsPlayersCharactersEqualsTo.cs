/*
 * Holds when the player's character slot list has exactly Count entries; any higher or lower count
 * fails, so Count zero needs an empty list.
 */
using System.Collections.Generic;
using Melvezo;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsPlayersCharactersEqualsTo : ICondition
    {
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public PlayerNo PlayerNo;

        [JsonProperty]
        public int Count;

        public bool Check(Duel duel)
        {
            List<Slot> characterSlots = duel.Battlefield.GetCharacterSlots(PlayerNo);
            return characterSlots.Count == Count;
        }
    }
}
