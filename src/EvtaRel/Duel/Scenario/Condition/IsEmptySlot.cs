/*
 * Scenario condition that passes when the battlefield slot named by SlotEnum holds no character;
 * it does not check which player the slot belongs to.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsEmptySlot : ICondition
    {
        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public SlotEnum SlotEnum;

        public bool Check(Duel duel)
        {
            return duel.Battlefield.GetSlot(SlotEnum).GetCharacter() == null;
        }

    }
}
