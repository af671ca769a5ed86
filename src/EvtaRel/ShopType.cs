/*
 * Shop names that are matched against ShopItemData.ShopName, kept as string constants. Because of
 * nameof, each value is exactly its identifier, so renaming a constant also changes the string it
 * stands for and breaks the match with existing shop rows.
 */
namespace EvtaRel
{
    /// <summary>
    /// Shop names as they appear in ShopItemData.ShopName (each constant is its own name).
    /// </summary>
    public static class ShopType
    {
        public const string SpecialCardDeal = nameof(SpecialCardDeal);
        public const string PremiumCardDeal = nameof(PremiumCardDeal);
        public const string GoldRecharge = nameof(GoldRecharge);
        public const string GemRecharge = nameof(GemRecharge);
        public const string Package = nameof(Package);
        public const string MonthlyPackage = nameof(MonthlyPackage);
        public const string SpecialOffer = nameof(SpecialOffer);
        public const string NewSpecialOffer = nameof(NewSpecialOffer);
        public const string DailyOffer = nameof(DailyOffer);
        public const string NewArrivals = nameof(NewArrivals);
        public const string CardPack = nameof(CardPack);
        /// <summary>
        /// The underscore is part of the value, so the data must spell it "CardPack_10".
        /// </summary>
        public const string CardPack_10 = nameof(CardPack_10);
        public const string RChallenge = nameof(RChallenge);
        public const string Challenge = nameof(Challenge);
        public const string Arena = nameof(Arena);
        public const string SpecialOps = nameof(SpecialOps);
        public const string Trial = nameof(Trial);
        public const string Tutorial = nameof(Tutorial);
        public const string DevOnly = nameof(DevOnly);
    }
}
