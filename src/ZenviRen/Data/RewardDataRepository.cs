/*
 * Loads the reward table from the "Data/RewardData" bundle resource once, at construction. It
 * falls back to an empty table when the load returns null, and returns null from lookups with
 * unknown keys.
 */
namespace ZenviRen.Data
{
    using System.Collections.Generic;

    public class RewardDataRepository
    {
        private readonly Dictionary<string, RewardData> data;

        public RewardDataRepository()
        {
            this.data = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<string, RewardData>>("Data/RewardData")
                ?? new Dictionary<string, RewardData>();
        }

        public RewardData GetRewardData(string rewardKey)
        {
            if (this.data.ContainsKey(rewardKey))
            {
                return this.data[rewardKey];
            }

            return null;
        }
    }
}
