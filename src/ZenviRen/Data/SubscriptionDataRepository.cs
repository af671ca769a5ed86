/*
 * Loads the daily and level-up subscription tables once at construction and answers lookups by
 * subscription key. GetMailRewardData merges both tables into one list of mail rewards, and reads
 * the user's level from the server data module only when level-up rows exist for the key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ZenviRen.UI;
using Melvezo;
using IxmeZa;
using MVTCG.Network;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    /// <summary>
    /// Fields serialization lets the JSON loader fill these readonly fields directly; the nullable
    /// members may be absent from a row.
    /// </summary>
    [JsonObject(MemberSerialization.Fields)]
    public class DailySubscriptionData
    {
        public readonly string SubscriptionKey;

        public readonly int Days;

        public readonly ProductType ProductType;

        public readonly string ProductName;

        public readonly int ProductCount;

        public readonly ProductType? LastProductType;

        public readonly string LastProductName;

        public readonly int? LastProductCount;
    }

    /// <summary>
    /// Serialized by fields like DailySubscriptionData; the second product and its count are
    /// nullable, so a row may carry only one product.
    /// </summary>
    [JsonObject(MemberSerialization.Fields)]
    public class LevelUpSubscriptionData
    {
        public readonly string Name;
        
        public readonly string SubscriptionKey;

        public readonly int Level;

        public readonly ProductType ProductType1;

        public readonly string ProductName1;
        
        public readonly int ProductCount1;

        public readonly ProductType? ProductType2;
        
        public readonly string ProductName2;
        
        public readonly int? ProductCount2;
    }

    public class SubscriptionDataRepository
    {
        readonly Dictionary<string, DailySubscriptionData> dailySubscriptionDatas;
        
        readonly Dictionary<string, LevelUpSubscriptionData> levelUpSubscriptionDatas;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SubscriptionDataRepository()
        {
            // A null load result is replaced by an empty table, so the lookups below never face a
            // null dictionary.
            dailySubscriptionDatas = BundleResources.LoadEncodedJson<Dictionary<string, DailySubscriptionData>>("Data/DailySubscriptionData")
                ?? new Dictionary<string, DailySubscriptionData>();
            levelUpSubscriptionDatas = BundleResources.LoadEncodedJson<Dictionary<string, LevelUpSubscriptionData>>("Data/LevelUpSubscriptionData")
                ?? new Dictionary<string, LevelUpSubscriptionData>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DailySubscriptionData GetDailySubscriptionData(string key)
        {
            // Unknown keys return null rather than throwing, so callers must check the result.
            if (!dailySubscriptionDatas.ContainsKey(key))
                return null;

            return dailySubscriptionDatas[key];
        }

        /// <summary>
        /// 구독 정보를 통해 받는 메일 보상 목록을 가져오는 메소드
        /// </summary>
        /// <param name="key">구독 키</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<MailRewardData> GetMailRewardData(string key)
        {
            // The list stays empty when the key matches neither table.
            List<MailRewardData> mailRewardLists = new List<MailRewardData>();
            
            if (dailySubscriptionDatas.ContainsKey(key))
            {
                var dailyData = dailySubscriptionDatas[key];

                MailRewardData mailRewardData = new MailRewardData();
                mailRewardData.ProductType = dailyData.ProductName;
                mailRewardData.ProductName = dailyData.ProductName;
                mailRewardData.Count = dailyData.ProductCount;
                
                mailRewardLists.Add(mailRewardData);
            }
            
            // Rows are matched on their SubscriptionKey field, so several rows can share one key.
            var levelUpLists = levelUpSubscriptionDatas.Values.Where(x => x.SubscriptionKey == key).ToList();

            if (levelUpLists.Any())
            {
                var serverData = GameSystem.FindModule<ServerDataModule>();

                // The level is read once and reused for every matching row.
                int userLevel = serverData.User.LevelAndExp.TryRead().level;
            
                foreach (LevelUpSubscriptionData levelUpData in levelUpLists)
                {
                    // A row pays out once the user has reached its level: at level 10, rows for
                    // levels 5, 10 and 15 add two rewards.
                    if (userLevel >= levelUpData.Level)
                    {
                        MailRewardData mailRewardData = new MailRewardData();
            
                        // Only the first product of each row becomes a reward.
                        mailRewardData.ProductType = levelUpData.ProductName1;
                        mailRewardData.ProductName = levelUpData.ProductName1;
                        mailRewardData.Count = levelUpData.ProductCount1;
                        
                        mailRewardLists.Add(mailRewardData);
                    }
                }
            }


            return mailRewardLists;
        }
    }
}
