/*
 * Defines a random box record read from JSON, along with a repository that loads every record
 * once, keyed by string, when it is constructed. GetPickupCardNameList merges the four
 * space-separated pickup strings into one list of card names, highest star first.
 */
using Melvezo;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    public class RandomBoxData
    {
        /// <summary>
        /// JsonProperty lets Json.NET fill these private setters during deserialization.
        /// </summary>
        [JsonProperty]
        public string DisplayNameKey { get; private set; }

        [JsonProperty]
        public string ProbabilityTextKey { get; private set; }

        [JsonProperty]
        public string PrCopyKey { get; private set; }

        [JsonProperty]
        public string Image { get; private set; }

        [JsonProperty]
        public string RandomBoxImagePath { get; private set; }

        /// <summary>
        /// Each pickup string holds card names separated by single spaces.
        /// </summary>
        [JsonProperty]
        public string Star1PickupList { get; private set; }

        [JsonProperty]
        public string Star2PickupList { get; private set; }

        [JsonProperty]
        public string Star3PickupList { get; private set; }

        [JsonProperty]
        public string Star4PickupList { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetPickupCardNameList()
        {
            // The order is Star4, Star3, Star2, then Star1, and duplicates are kept. For example,
            // Star4 "A B" and Star2 "C" give A, B, C. Two spaces in a row leave an empty entry.
            var list = new List<string>();

            if(!Star4PickupList.IsNullOrEmpty())
            {
                list.AddRange(Star4PickupList.Split(' '));
            }

            if (!Star3PickupList.IsNullOrEmpty())
            {
                list.AddRange(Star3PickupList.Split(' '));
            }

            if (!Star2PickupList.IsNullOrEmpty())
            {
                list.AddRange(Star2PickupList.Split(' '));
            }

            if (!Star1PickupList.IsNullOrEmpty())
            {
                list.AddRange(Star1PickupList.Split(' '));
            }

            return list;
        }
    }

    /// <summary>
    /// 이벤트 랜덤박스 통합 관리 Repository
    /// </summary>
    public class RandomBoxDataRepository
    {
        private readonly Dictionary<string, RandomBoxData> data;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RandomBoxDataRepository()
        {
            // Falling back to an empty dictionary when the load yields null keeps later lookups
            // from hitting a null dictionary.
            data = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<string, RandomBoxData>>("Data/RandomBoxData")
                ?? new Dictionary<string, RandomBoxData>();
        }
        /// <summary>
        /// This returns the live dictionary, so any changes a caller makes to it are also seen by
        /// GetRandomBoxData.
        /// </summary>
        public Dictionary<string, RandomBoxData> Data
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return data; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RandomBoxData GetRandomBoxData(string dataKey)
        {
            // A key that is not present gives null instead of a KeyNotFoundException.
            if(data.ContainsKey(dataKey))
            {
                return data[dataKey];
            }

            return null;
        }
    }
}
