/*
 * Structured reward shapes: money entries pair a money type with an amount, product entries pair a
 * product (type, name, count) with a rate, and RewardData gathers experience, money, rated
 * products and a fallback product list.
 */
using System.Collections.Generic;

namespace ZenviRen.Protocol
{
    public class RewardMoneyData
    {
        public EvtaRel.MoneyType Type;
        public int Amount;
    }

    public class ProductData
    {
        public ProductType Type;
        public string Name;
        public int Count;
    }

    public class RewardProductData
    {
        public ProductData Product;
        public double Rate;
    }

    public class RewardBoosterPackData
    {
        public string PackKey;
        public double Rate;
    }

    public class RewardData
    {
        /// <summary>
        /// Stores the list references as passed, so later changes to a caller's list show through;
        /// nothing is null-checked.
        /// </summary>
        public RewardData(int RewardExp, List<RewardMoneyData> RewardMoney, List<RewardProductData> RewardProducts, List<ProductData> RewardProductFallback)
        {
            this.RewardExp = RewardExp;
            this.RewardMoney = RewardMoney;
            this.RewardProducts = RewardProducts;
            this.RewardProductFallback = RewardProductFallback;
        }
        public int RewardExp;
        public List<RewardMoneyData> RewardMoney;
        public List<RewardProductData> RewardProducts;
        public List<ProductData> RewardProductFallback;
    }
}
