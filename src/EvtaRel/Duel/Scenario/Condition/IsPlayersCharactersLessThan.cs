/*
 * Scenario condition that passes when the battlefield returns strictly fewer character slots for
 * the player than Count; for example, Count 2 passes with zero or one.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsPlayersCharactersLessThan : ICondition
    {
        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo PlayerNo;
        [JsonProperty]
        public int Count;
        

        public bool Check(Duel duel)
        {
            var characterSlot = duel.Battlefield.GetCharacterSlots(PlayerNo);
            return characterSlot.Count < Count;
        }


    }
}
