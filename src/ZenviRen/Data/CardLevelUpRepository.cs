/*
 * Loads per-rarity level-up tables for required card count, gold and reward experience from one
 * encoded JSON resource, then answers lookups by rarity and level. Initialize fills all three
 * dictionaries from the Card, Gold and Exp sections, each keyed by level string and then rarity
 * name. The constructor calls it before any lookup. Lookups read level N at list index N-1 and
 * return -1 when the level falls outside the list.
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

    public class CardLevelUpRepository
    {
        /// <summary>
        /// Lists are filled in level order, so index i holds the value read under level key i+1
        /// when every level lists that rarity.
        /// </summary>
        Dictionary<CardRarity, List<int>> extraCountTable;
        Dictionary<CardRarity, List<int>> goldTable;
        Dictionary<CardRarity, List<int>> expTable;

        public CardLevelUpRepository()
        {
            Initialize();
        }

        public void Initialize()
        {
            goldTable = new Dictionary<CardRarity, List<int>>();   
            expTable = new Dictionary<CardRarity, List<int>>();
            extraCountTable = new Dictionary<CardRarity, List<int>>();
            foreach (CardRarity rarity in Enum.GetValues(typeof(CardRarity)))
            {
                expTable[rarity] = new List<int>();
                extraCountTable[rarity] = new List<int>();
                goldTable[rarity] = new List<int>();                
            }   

            var table = BundleResources.LoadEncodedJson<JObject>("Data/CardLevelUpData");

            // The level count comes from the Card section alone, so Gold and Exp need at least the
            // same consecutive keys from "1", or the indexing below finds no token and fails.
            var length = table["Card"].Count();

            for (int i = 0; i < length; i++)
            {
                var extra = table["Card"][(i+1).ToString()].Children<JProperty>().ToList();
                var gold = table["Gold"][(i+1).ToString()].Children<JProperty>().ToList();
                var exp = table["Exp"][(i+1).ToString()].Children<JProperty>().ToList();

                foreach (var item in extra)
                {
                    // Level is not a rarity name, so it is skipped before conversion to
                    // CardRarity.
                    if(item.Name == "Level")
                        continue;
                    
                    var key = StringConv.ToEnum<CardRarity>(item.Name);
                    extraCountTable[key].Add((int)item.Value);
                }

                foreach (var item in gold)
                {
                    if(item.Name == "Level")
                        continue;

                    var key = StringConv.ToEnum<CardRarity>(item.Name);
                    goldTable[key].Add((int)item.Value);
                }    

                foreach (var item in exp)
                {
                    if(item.Name == "Level")
                        continue;

                    var key = StringConv.ToEnum<CardRarity>(item.Name);
                    expTable[key].Add((int)item.Value);
                }                
            }   
        }

        public int GetRequiredCount(CardRarity rarity, int currentLevel)
        {
            var table = extraCountTable[rarity];

            // This guard keeps the index in range: with 5 entries, level 5 reads table[4], while
            // level 0 or 6 returns -1.
            if(currentLevel > 0 && table.Count >= currentLevel)
            {
                return table[currentLevel - 1];
            }

            return -1;
        }
        
        /// <summary>
        /// Uses the same lookup and -1 fallback as GetRequiredCount, over the gold table.
        /// </summary>
        public int GetRequiredGold(CardRarity rarity, int currentLevel)
        {
            var table = goldTable[rarity];

            if(currentLevel > 0 && table.Count >= currentLevel)
            {
                return table[currentLevel - 1];
            }

            return -1;
        }

        /// <summary>
        /// Uses the same lookup and -1 fallback, over the experience table.
        /// </summary>
        public int GetRewardExp(CardRarity rarity, int currentLevel)
        {
            var table = expTable[rarity];

            if(currentLevel > 0 && table.Count >= currentLevel)
            {
                return table[currentLevel - 1];
            }

            return -1;
        }

        // 최대 레벨까지 강화시 필요한 카드 수
        public int GetRequiredCardToMaxLv(CardRarity rarity, int currentLevel = 1)
        {
            var table = extraCountTable[rarity];
            var result = 0;
            // Levels below 1 are raised to 1, so the loop never reads index -1.
            currentLevel = System.Math.Max(currentLevel, 1);
            // Sums entries from the current level to the end and stops at the first zero, so later
            // entries are not counted; [2,4,0,8] gives 6 from level 1 and 4 from level 2.
            for(int i = currentLevel; i <= table.Count; i++)
            {
                if (table[i-1] == 0)
                    break;
                result += table[i-1];
            }
            return result;
        }
    }
}
