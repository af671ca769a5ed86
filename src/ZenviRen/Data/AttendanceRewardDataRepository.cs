/*
 * Builds a lookup of attendance reward groups for the Monthly and Weekly types once, in the
 * constructor. Each type comes from a pair of encoded JSON tables whose paths include the type
 * name. LoadData joins the tables: a group's daily rewards are the reward rows whose Group equals
 * that group's Name, each turned into a ProductData. FindRewards then finds a group by type and
 * name.
 */
using Melvezo;
using IxmeZa;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;

namespace ZenviRen.Data
{
    public class AttendanceRewardDataRepository
    {
        public readonly Dictionary<AttendanceRewardType, Dictionary<string, AttendanceRewardGroupData>> Rewards;

        /// <summary>
        /// Throws if the type has no entry; returns null for an unknown group name.
        /// </summary>
        /// <summary>
        /// 종류마다 그룹 표(Data/Attendance&lt;종류&gt;GroupData)와 보상 표(Data/Attendance&lt;종류&gt;RewardData)를 읽는다.
        /// </summary>
        public AttendanceRewardDataRepository()
        {
            Rewards = new Dictionary<AttendanceRewardType, Dictionary<string, AttendanceRewardGroupData>>();
            foreach (var type in new[] { AttendanceRewardType.Monthly, AttendanceRewardType.Weekly })
            {
                // The enum name goes into the path. For example, Monthly reads
                // Data/AttendanceMonthlyGroupData and Data/AttendanceMonthlyRewardData.
                Rewards[type] = LoadData($"Data/Attendance{type}GroupData", $"Data/Attendance{type}RewardData");
            }
        }

        public AttendanceRewardGroupData FindRewards(AttendanceRewardType type, string groupName)
        {
            Rewards[type].TryGetValue(groupName, out var group);
            return group;
        }

        private Dictionary<string, AttendanceRewardGroupData> LoadData(string groupDataPath, string rewardDataPath)
        {
            var groups = new Dictionary<string, AttendanceRewardGroupData>();

            var rewards = BundleResources.LoadEncodedJson<Dictionary<string, AttendanceRewardRawData>>(rewardDataPath);
            var rawGroups = BundleResources.LoadEncodedJson<Dictionary<string, AttendanceRewardGroupRawData>>(groupDataPath);
            // If either table fails to load, the type still gets an entry, but an empty one, so
            // FindRewards returns null for any group name.
            if (rewards == null || rawGroups == null)
                return groups;

            foreach (var group in rawGroups.Values)
            {
                // Rows keep the enumeration order of the reward table. Every reward row is scanned
                // once per group.
                List<ProductData> dailyRewards = rewards.Values.Where(x => x.Group == group.Name).Select(x => new ProductData(x.ProductType, x.ProductName, x.ProductCount, null)).ToList();
                AttendanceRewardGroupData data = new AttendanceRewardGroupData(group, dailyRewards);
                // Groups are keyed again by their Name field, not by the table key, so two rows
                // with the same Name make Add throw.
                groups.Add(group.Name, data);
            }
            return groups;
        }
    }
}
