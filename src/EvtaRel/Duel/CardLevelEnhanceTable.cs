/*
 * Keeps, for each card rarity, an ordered list of integer enhancement values, either passed in
 * directly when deserialized from JSON or gathered from a sheet whose rows map rarity names to
 * values.
 */
using System;
using System.Collections.Generic;
using Melvezo;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public class CardLevelEnhanceTable
    {
        [JsonConstructor]
        public CardLevelEnhanceTable(Dictionary<Data.CardRarity, List<int>> enhanceTable)
        {
            EnhanceTable = enhanceTable;
        }
        public CardLevelEnhanceTable(JsonSheet<string, Dictionary<string, int>> cardLevelEnhanceData)
        {
            EnhanceTable = new Dictionary<Data.CardRarity, List<int>>();

            // Every rarity gets an empty list up front, so the Add below never meets a missing key
            // for any rarity the enum defines.
            foreach (var rarity in Enum.GetValues(typeof(Data.CardRarity)))
                EnhanceTable[(Data.CardRarity)rarity] = new List<int>();


            foreach (var value in cardLevelEnhanceData.Values)
            {
                foreach (var pair in value)
                {
                    var rarity = StringConv.ToEnum<Data.CardRarity>(pair.Key);
                    var key = pair.Value;

                    // A zero value stops reading the rest of that row's pairs, so any pairs after
                    // it in the same row are skipped.
                    if (key == 0)
                        break;

                    EnhanceTable[rarity].Add(key);
                }
            }
        }

        [JsonProperty]
        public Dictionary<Data.CardRarity, List<int>> EnhanceTable { get; set; }
    }
}
