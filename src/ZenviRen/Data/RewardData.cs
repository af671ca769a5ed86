/*
 * Describes one reward entry: fixed amounts of gold, exp, gem, a point currency named by MoneyType
 * and instant-complete tickets, plus two reward slots and two basic reward slots given by type
 * string, name and count. ToList flattens all of these into ProductData entries. The IsRewardCard
 * and IsBasicRewardCard methods each test one slot for a named card.
 */
namespace ZenviRen.Data
{
    using System.Collections.Generic;
    using Melvezo;

    public class RewardData
    {
        public string RewardType1 { get; set; }

        public string RewardName1 { get; set; }

        public float RewardRate1 { get; set; }

        public int RewardCount1 { get; set; }

        public string RewardType2 { get; set; }

        public string RewardName2 { get; set; }

        public float RewardRate2 { get; set; }

        public int RewardCount2 { get; set; }

        public string BasicRewardType1 { get; set; }

        public string BasicRewardName1 { get; set; }

        public int BasicRewardCount1 { get; set; }

        public string BasicRewardType2 { get; set; }

        public string BasicRewardName2 { get; set; }

        public int BasicRewardCount2 { get; set; }

        public int RewardGold { get; set; }

        public int RewardExp { get; set; }

        public int RewardGem { get; set; }

        public string MoneyType { get; set; }

        public int RewardPoint { get; set; }

        public int RewardInstantCompleteTicket { get; set; }

        /// <summary>
        /// Entries come out in a fixed order, the five fixed amounts first and then the four typed
        /// slots; with RewardGold = 100, RewardExp = 0 and RewardType1 set, the result is
        /// Money/Gold/100 followed by the entry built from slot 1, and Exp is skipped.
        /// </summary>
        public List<ProductData> ToList()
        {
            var returnValue = new List<ProductData>();

            if (this.RewardGold > 0)
            {
                returnValue.Add(new ProductData(ProductType.Money, "Gold", this.RewardGold));
            }

            if (this.RewardExp > 0)
            {
                returnValue.Add(new ProductData(ProductType.Exp, "Exp", this.RewardExp));
            }

            if (this.RewardGem > 0)
            {
                returnValue.Add(new ProductData(ProductType.Money, "Gem", this.RewardGem));
            }

            // The currency name here is taken from MoneyType rather than a fixed string, so the
            // point entry is only as meaningful as MoneyType.
            if (this.RewardPoint > 0)
            {
                returnValue.Add(new ProductData(ProductType.Money, this.MoneyType, this.RewardPoint));
            }

            if (this.RewardInstantCompleteTicket > 0)
            {
                returnValue.Add(new ProductData(ProductType.Money, "InstantCompleteTicket", this.RewardInstantCompleteTicket));
            }

            // Typed slots are gated only on a non-empty type string, which is parsed into
            // ProductType; the count is not checked, so a slot with a type and a zero count still
            // yields an entry.
            if (this.RewardType1.IsNullOrEmpty() == false)
            {
                returnValue.Add(new ProductData(this.RewardType1.Parse<ProductType>(), this.RewardName1, this.RewardCount1));
            }

            if (this.RewardType2.IsNullOrEmpty() == false)
            {
                returnValue.Add(new ProductData(this.RewardType2.Parse<ProductType>(), this.RewardName2, this.RewardCount2));
            }

            if (this.BasicRewardType1.IsNullOrEmpty() == false)
            {
                returnValue.Add(new ProductData(this.BasicRewardType1.Parse<ProductType>(), this.BasicRewardName1, this.BasicRewardCount1));
            }

            if (this.BasicRewardType2.IsNullOrEmpty() == false)
            {
                returnValue.Add(new ProductData(this.BasicRewardType2.Parse<ProductType>(), this.BasicRewardName2, this.BasicRewardCount2));
            }

            return returnValue;
        }

        /// <summary>
        /// True only when RewardType1 is exactly "Card", matched case-sensitively by string.Equals,
        /// and RewardName1 is non-empty; the early return keeps a null type from reaching Equals.
        /// </summary>
        public bool IsRewardCard1()
        {
            if (this.RewardType1.IsNullOrEmpty())
            {
                return false;
            }

            return this.RewardType1.Equals("Card") && this.RewardName1.IsNullOrEmpty() == false;
        }

        /// <summary>
        /// Applies the same two checks as IsRewardCard1 to RewardType2 and RewardName2.
        /// </summary>
        public bool IsRewardCard2()
        {
            if (this.RewardType2.IsNullOrEmpty())
            {
                return false;
            }

            return this.RewardType2.Equals("Card") && this.RewardName2.IsNullOrEmpty() == false;
        }

        /// <summary>
        /// Applies the same two checks to the basic reward slots, and IsBasicRewardCard2 does the
        /// same for slot 2.
        /// </summary>
        public bool IsBasicRewardCard1()
        {
            if (this.BasicRewardType1.IsNullOrEmpty())
            {
                return false;
            }

            return this.BasicRewardType1.Equals("Card") && this.BasicRewardName1.IsNullOrEmpty() == false;
        }

        public bool IsBasicRewardCard2()
        {
            if (this.BasicRewardType2.IsNullOrEmpty())
            {
                return false;
            }

            return this.BasicRewardType2.Equals("Card") && this.BasicRewardName2.IsNullOrEmpty() == false;
        }
    }
}
