/*
 * Scenario condition that passes when the slot named by SlotEnum holds a character whose
 * Controller equals the configured player; an empty slot fails.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsSlotController : ICondition
    {
        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public SlotEnum SlotEnum;
        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo Controller;

        public bool Check(Duel duel)
        {
            Character character = duel.Battlefield.GetSlot(SlotEnum).GetCharacter();
            return character != null && character.Controller == Controller;
        }

    }

}
