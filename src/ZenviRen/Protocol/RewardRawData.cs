/*
 * Flat reward row with fixed columns: experience, gold, gem, a money type with an optional point
 * amount, two numbered reward slots of type, name, count and rate, two basic reward slots of type,
 * name and count, and an instant-complete ticket count.
 */
using Newtonsoft.Json;

namespace ZenviRen.Protocol
{
    public class RewardRawData
    {
        /// <summary>
        /// Takes all twenty values by position and stores each in the field of the same name, with
        /// no checks; since many parameters share a type, swapping two of them still compiles.
        /// </summary>
        public RewardRawData(int RewardExp, int RewardGold, int RewardGem, EvtaRel.MoneyType MoneyType, int? RewardPoint, ProductType RewardType1, string RewardName1, int? RewardCount1, double? RewardRate1, ProductType RewardType2, string RewardName2, int? RewardCount2, double? RewardRate2, ProductType BasicRewardType1, string BasicRewardName1, int? BasicRewardCount1, ProductType BasicRewardType2, string BasicRewardName2, int? BasicRewardCount2, int RewardInstantCompleteTicket)
        {
            this.RewardExp = RewardExp;
            this.RewardGold = RewardGold;
            this.RewardGem = RewardGem;
            this.MoneyType = MoneyType;
            this.RewardPoint = RewardPoint;
            this.RewardType1 = RewardType1;
            this.RewardName1 = RewardName1;
            this.RewardCount1 = RewardCount1;
            this.RewardRate1 = RewardRate1;
            this.RewardType2 = RewardType2;
            this.RewardName2 = RewardName2;
            this.RewardCount2 = RewardCount2;
            this.RewardRate2 = RewardRate2;
            this.BasicRewardType1 = BasicRewardType1;
            this.BasicRewardName1 = BasicRewardName1;
            this.BasicRewardCount1 = BasicRewardCount1;
            this.BasicRewardType2 = BasicRewardType2;
            this.BasicRewardName2 = BasicRewardName2;
            this.BasicRewardCount2 = BasicRewardCount2;
            this.RewardInstantCompleteTicket = RewardInstantCompleteTicket;
        }
        public int RewardExp;
        public int RewardGold;
        public int RewardGem;
        public EvtaRel.MoneyType MoneyType;
        public int? RewardPoint;
        public ProductType RewardType1;
        public string RewardName1;
        /// <summary>
        /// Counts and rates are nullable while the ProductType fields are not, so a slot's type
        /// always holds some value even when its count is null.
        /// </summary>
        public int? RewardCount1;
        public double? RewardRate1;
        public ProductType RewardType2;
        public string RewardName2;
        public int? RewardCount2;
        public double? RewardRate2;
        /// <summary>
        /// Basic slots have no rate field, matching the shape of ProductData rather than
        /// RewardProductData.
        /// </summary>
        public ProductType BasicRewardType1;
        public string BasicRewardName1;
        public int? BasicRewardCount1;
        public ProductType BasicRewardType2;
        public string BasicRewardName2;
        public int? BasicRewardCount2;
        public int RewardInstantCompleteTicket;
    }
}
