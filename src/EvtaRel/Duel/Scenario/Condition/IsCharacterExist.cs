/*
 * Checks for a character on the battlefield. With a slot given, it tests whether that slot holds
 * any character when CharacterName is empty, or one with that exact Name otherwise. With no slot,
 * it is true when FindSlots returns at least one slot for the name.
 */
using Melvezo;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsCharacterExist : ICondition
    {
        [JsonProperty]
        public string CharacterName;

        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public SlotEnum? SlotEnum;

        public bool Check(Duel duel)
        {
            bool exist;

            if (SlotEnum is not null)
            {
                var slot = duel.Battlefield.GetSlot((EvtaRel.SlotEnum)SlotEnum);
                var character = slot.GetCharacter();

                if (CharacterName.IsNullOrEmpty())
                    return character is not null;

                return character is not null && character.Name == CharacterName;
            }
            else
            {
                var slots = duel.Battlefield.FindSlots(CharacterName);
                exist = slots.Count > 0;
            }

            return exist;
        }
    }
}
