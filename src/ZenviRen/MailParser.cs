/*
 * Turns mail parcel rows, which are string arrays whose first element names a distribution type,
 * into MailRewardData objects, then optionally merges entries that share a product name and orders
 * them for display. Parse and ParseAndDistinct both go through Parse_Internal, and Distinct sums
 * counts per ProductName. Sort puts gems first, then gold, then cards ordered by rarity and
 * translated name, then everything else. The distribution-type lookup table is built on the first
 * row parsed and shared by all later calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.UI;

namespace ZenviRen
{
    public static class MailParser
    {
        /// <summary>
        /// Maps distribution-type strings to the case numbers used in Parse_Internal. It uses the
        /// default case-sensitive comparer, so "card" matches but "Card" does not.
        /// </summary>
        private static Dictionary<string, int> distributionTypeDictionary;

        /// <summary>
        /// 메일 상품 파싱
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<MailRewardData> Parse(IEnumerable<string[]> parcelDatas)
        {
            // Keeps duplicates and input order; subscription rows may add several entries each.
            return Parse_Internal(parcelDatas);
        }


        /// <summary>
        /// 메일 상품 파싱와 중복 합치기
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<MailRewardData> ParseAndDistinct(IEnumerable<string[]> parcelDatas)
        {
            var rewardDataList = Parse_Internal(parcelDatas);

            // Merging runs after all rows are parsed, so rewards expanded from subscriptions are
            // merged with the others too.
            return Distinct(rewardDataList);
        }


        /// <summary>
        /// 상품 중복 합치기
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<MailRewardData> Distinct(IEnumerable<MailRewardData> rewardDataList)
        {
            // Keyed on ProductName alone, so entries of different ProductType with the same name
            // are merged. A null ProductName makes ContainsKey throw.
            var rewardsByProductName = new Dictionary<string, MailRewardData>();
            foreach (var rewardData in rewardDataList)
            {
                var productName = rewardData.ProductName;
                if (rewardsByProductName.ContainsKey(productName))
                {
                    // Adds to the first object seen, which is the caller's own instance. For
                    // example, card "A" with count 2 and then card "A" with count 3 leave one
                    // entry with Count 5.
                    rewardsByProductName[productName].Count += rewardData.Count;
                }
                else
                {
                    rewardsByProductName.Add(productName, rewardData);
                }
            }
            // Returns the dictionary's value collection rather than a separate list.
            return rewardsByProductName.Values;
        }


        /// <summary>
        /// 상품 정렬
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<MailRewardData> Sort(IEnumerable<MailRewardData> rewardDataList)
        {
            var sortedList = new List<MailRewardData>();

            var gems = new List<MailRewardData>();
            var golds = new List<MailRewardData>();
            var cards = new List<MailRewardData>();
            var etcs = new List<MailRewardData>();

            // Grouping uses ProductType, so a money row whose type is "Gem", "Gold" or "Card"
            // falls into that group.
            foreach (var rewardData in rewardDataList)
            {
                var productType = rewardData.ProductType;
                switch (productType)
                {
                    case "Gem":
                        gems.Add(rewardData);
                        break;
                    case "Gold":
                        golds.Add(rewardData);
                        break;
                    case "Card":
                        cards.Add(rewardData);
                        break;
                    default:
                        etcs.Add(rewardData);
                        break;
                }
            }

            sortedList.AddRange(gems);
            sortedList.AddRange(golds);

            // Card and localization lookups happen only when at least one card is present.
            if(cards.Any())
            {
                var cardDB = DB.CardDataRepository;
                var localizeDB = DB.LocalizationDataRepository;
                // Higher rarity comes first, and ties are ordered by the translated alias text.
                // GetCardData is called again for each comparison key, so a card id the repository
                // cannot resolve affects both keys.
                var sortedRewards = cards.OrderByDescending(x => cardDB.GetCardData(x.ProductName).rarity)
                    .ThenBy(x => localizeDB.TranslateText(cardDB.GetCardData(x.ProductName).currentAliasKey));
                sortedList.AddRange(sortedRewards);
            }

            // Leader, RandomBox, Exp and other types keep their input order at the end.
            sortedList.AddRange(etcs);

            return sortedList;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<MailRewardData> Parse_Internal(IEnumerable<string[]> parcelDatas)
        {
            var rewardList = new List<MailRewardData>();

            foreach (var parcelData in parcelDatas)
            {
                // An empty array throws here. Rows with a null type are skipped, and types missing
                // from the dictionary are dropped silently.
                var distributionType = parcelData[0];
                if (distributionType == null)
                    continue;
                if (distributionTypeDictionary == null)
                {
                    distributionTypeDictionary = new Dictionary<string, int>(8)
                    {
                        { "card", 0 },
                        { "leader", 1 },
                        { "randomBox", 2 },
                        { "cashGem", 3 },
                        { "subscription", 4 },
                        { "cashGold", 5 },
                        { "money", 6 },
                        { "exp", 7 }
                    };
                }
                if (distributionTypeDictionary.TryGetValue(distributionType, out var distributionTypeValue))
                {
                    switch (distributionTypeValue)
                    {
                        // Row layout is [type, card id, count, optional random name]. int.Parse
                        // throws on a non-numeric count, which aborts the whole parse.
                        case 0: // card / id / cnt / randomCard
                            var cardRewardData = new MailCardRewardData();
                            cardRewardData.ProductType = "Card";
                            cardRewardData.ProductName = parcelData[1];
                            cardRewardData.Count = int.Parse(parcelData[2]);
                            if (parcelData.Length > 3)
                                cardRewardData.RandomName = parcelData[3];
                            rewardList.Add(cardRewardData);
                            break;
                        // Count is fixed at 1 and any extra fields are ignored, as in the
                        // randomBox case.
                        case 1: // leader / id
                            var leaderRewardData = new MailRewardData();
                            leaderRewardData.ProductType = "Leader";
                            leaderRewardData.ProductName = parcelData[1];
                            leaderRewardData.Count = 1;
                            rewardList.Add(leaderRewardData);
                            break;
                        case 2: // randomBox / id
                            var randomBoxRewardData = new MailRewardData();
                            randomBoxRewardData.ProductType = "RandomBox";
                            randomBoxRewardData.ProductName = parcelData[1];
                            randomBoxRewardData.Count = 1;
                            rewardList.Add(randomBoxRewardData);
                            break;
                        case 3: // cashGem / cnt
                            var gemRewardData = new MailRewardData();
                            gemRewardData.ProductType = "Gem";
                            // The name is fixed to "Gem", so Distinct folds every gem row into one
                            // entry, and gold works the same way.
                            gemRewardData.ProductName = "Gem";
                            gemRewardData.Count = int.Parse(parcelData[1]);
                            rewardList.Add(gemRewardData);
                            break;
                        case 4: // subscription / type
                            // One row expands into whatever rewards the subscription repository
                            // returns for the given type.
                            var rewardDataList = DB.SubscriptionDataRepository.GetMailRewardData(parcelData[1]);
                            rewardList.AddRange(rewardDataList);
                            break;
                        case 5: // cashGold / cnt
                            var goldRewardData = new MailRewardData();
                            goldRewardData.ProductType = "Gold";
                            goldRewardData.ProductName = "Gold";
                            goldRewardData.Count = int.Parse(parcelData[1]);
                            rewardList.Add(goldRewardData);
                            break;
                        case 6:
                            var moneyRewardData = new MailRewardData();
                            // The second field serves as both type and name, and the third as the
                            // count. For example, ["money", "X", "50"] gives type X, name X and
                            // count 50.
                            moneyRewardData.ProductType = parcelData[1];
                            moneyRewardData.ProductName = parcelData[1];
                            moneyRewardData.Count = int.Parse(parcelData[2]);
                            rewardList.Add(moneyRewardData);
                            break;
                        case 7:
                            var expRewardData = new MailRewardData();
                            var expCount = int.Parse(parcelData[1]);
                            // Exp rows with a count of zero or less produce no reward.
                            if (expCount > 0)
                            {
                                expRewardData.ProductType = "Exp";
                                expRewardData.ProductName = "Exp";
                                expRewardData.Count = expCount;
                                rewardList.Add(expRewardData);
                            }
                            break;
                    }

                }
            }

            return rewardList;
        }
    }
}
