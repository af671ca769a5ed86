/*
 * Builds a per-rarity list of enhance values from an encoded JSON resource whose outer keys are
 * level numbers and inner keys are rarity names. The constructor calls Initialize, which replaces
 * EnhanceTable, so calling it again reloads the table.
 */
namespace ZenviRen.Data
{
    using System.Collections.Generic;
    using IxmeZa;
    using EvtaRel.Data;
    using Newtonsoft.Json.Linq;
    using System.Linq;
    using Melvezo;
    using System;

    public class CardLevelEnhanceDataRepository
    {
        public Dictionary<CardRarity, List<int>> EnhanceTable {get; private set;}

        public CardLevelEnhanceDataRepository()
        {
            Initialize();
        }

        public void Initialize()
        {
            var entries = BundleResources.LoadEncodedJson<Dictionary<string, Dictionary<string, int>>>("Data/CardLevelEnhanceData");
            var count = entries.Count();

            EnhanceTable = new Dictionary<CardRarity, List<int>>();   
            // Every rarity gets an empty list first, so indexing by any rarity works even if the
            // JSON never names it.
            foreach (CardRarity rarity in Enum.GetValues(typeof(CardRarity)))
            {
                EnhanceTable[rarity] = new List<int>();
            }

            // Levels are read as keys "1" to count, so the resource needs consecutive keys from 1;
            // a gap throws KeyNotFoundException.
            for (var level = 0; level < count ; level++)
            {
                var data = entries[(level + 1).ToString()];
                foreach (var item in data)
                {
                    var rarity = StringConv.ToEnum<CardRarity>(item.Key);

                    // Zeros are dropped, so a list index no longer matches the level; for example,
                    // values 0 and 5 at levels 1 and 2 give the list [5].
                    if (item.Value == 0)
                        continue;
                    
                    EnhanceTable[rarity].Add(item.Value);
                }
            }
        }
    }
}
