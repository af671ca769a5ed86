/*
 * Scenario condition that passes when any character card id in the chosen player's UseCardRecords
 * is also found in that player's library.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsDefeatAnyCharacter : ICondition
    {
        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo PlayerNo;

        public bool Check(Duel duel)
        {
            var player = duel.GetPlayer(PlayerNo);

            var library = player.GetLibrary();

            // The key is the enum name plus a suffix, giving "CharacterCard_CardId".
            List<string> keys = new List<string>() { UseCardEnum.CharacterCard.ToString()+"_CardId" };

            var cardIds = player.UseCardRecords.GetList(keys);
            foreach (var cardIdStr in cardIds)
            {
                int cardId;
                // Records are strings, so values that do not parse as an int are skipped.
                if (!Int32.TryParse(cardIdStr, out cardId))
                {
                    continue;
                }
                if (library.FindCardById(cardId) != null)
                {
                    return true;
                }
            }

            return false;
        }

    }
}
