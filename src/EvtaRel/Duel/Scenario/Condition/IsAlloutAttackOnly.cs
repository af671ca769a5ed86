/*
 * A scenario condition checking that every card the player has used under the AllOutAttack record
 * key appears in CardNames. Check reads those use-card records, turns each entry into a card name,
 * then compares each against CardNames. It returns false on the first name not listed and true
 * otherwise, including when no records exist.
 */
using EvtaRel.Data;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsAlloutAttackOnly : ICondition
    {
        [JsonProperty]
        public List<string> CardNames;

        [JsonProperty]
        public PlayerNo PlayerNo;

        public bool Check(Duel duel)
        {
            Player player = duel.GetPlayer(PlayerNo);
            // 対象がすべて全力アタックか？
            List<string> cardNames;
            {
                cardNames = new List<string>();
                // The single key selects which use-card records GetList returns.
                cardNames.Add("AllOutAttack");
            }
            var list = player.UseCardRecords.GetList(cardNames);
            {
                // 数字に変換できるものは変換する
                List<string>  convertedList;
                {
                    convertedList = new List<string>();
                    // Entries are strings, some of which hold numeric card ids rather than names.
                    foreach (string item in list)
                    {
                        int key;
                        // Records that parse as an int are resolved to a card name;
                        // other records are kept as they are and checked.
                        if (int.TryParse(item, out key))
                        {
                            convertedList.Add(duel.GetCardName(key));
                        }
                        else
                        {
                            convertedList.Add(item);
                        }
                    }
                }
                list = convertedList;
            }

            foreach (var item in list)
            {
                // List.Contains does an exact, case-sensitive string match, so a card name must be
                // spelled in CardNames just as GetCardName or the record gives it.
                if(CardNames.Contains(item) == false)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
