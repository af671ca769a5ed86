/*
 * Checks the opposite of IsCharacterExist for the same inputs. With a slot given, it is true when
 * the slot is empty or, if a name is set, when its character has another Name. With no slot, it is
 * true when FindSlots returns no slot for the name.
 */
using Melvezo;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsCharacterNotExist : ICondition
    {
        [JsonProperty]
        public string CharacterName;

        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public SlotEnum? SlotEnum;

        public bool Check(Duel duel)
        {
            bool noCharacter;

            if (SlotEnum is not null)
            {
                var slot = duel.Battlefield.GetSlot((EvtaRel.SlotEnum)SlotEnum);
                var character = slot.GetCharacter();
                
                if (CharacterName.IsNullOrEmpty())
                    noCharacter = character is null;
                else
                    noCharacter = character is null || character.Name != CharacterName;
            }
            else
            {
                var slots = duel.Battlefield.FindSlots(CharacterName);
                noCharacter = slots.Count <= 0;
            }

            return noCharacter;
        }
    }
}
