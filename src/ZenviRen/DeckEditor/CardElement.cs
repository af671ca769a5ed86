/*
 * Holds one card entry for the deck editor: its position, card data, level, extra copies, the
 * count and gold the next level-up needs, and flags set later. The CardRow constructor looks up
 * the card data by name and chains to the field constructor with zeros for the level-up cost. It
 * then fills in that cost from the level-up table by rarity and level.
 */
using EvtaRel.Data;
using System.Runtime.CompilerServices;

namespace ZenviRen.DeckEditor
{
    public class CardElement
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CardElement(int index, CardData cardData, int level, int nextLevelUpCount, int nextLevelUpGold, bool isHidden, int extra) { 
            Index = index;
            CardData = cardData;
            Level = level;
            NextLevelUpCount = nextLevelUpCount;
            NextLevelUpGold = nextLevelUpGold;
            Extra = extra;
            return;
        }

        /// <summary>
        /// An owned card (a CardRow of the user document): level, extra copies and the cost of the next level
        /// come from the row and the level-up table.
        /// </summary>
        public CardElement(ZenviRen.Protocol.CardRow cardRow, int index = 0, bool isNewCard = false, bool hasIndicator = false)
            : this(index, ZenviRen.Data.DB.CardDataRepository.GetCardData(cardRow.cardName.RawValue), cardRow.level, 0, 0, false, cardRow.extra)
        {
            // This runs after the chained constructor, so CardData and Level are already set.
            // These readonly fields can still be assigned because this is a constructor body.
            NextLevelUpCount = ZenviRen.Data.DB.CardLevelUpRepository.GetRequiredCount(CardData.rarity, Level);
            NextLevelUpGold = ZenviRen.Data.DB.CardLevelUpRepository.GetRequiredGold(CardData.rarity, Level);
            IsNewCard = isNewCard;
            HasIndicator = hasIndicator;
        }

        public readonly int Index;
        public readonly CardData CardData;
        public readonly int Level;
        public readonly int Extra;
        public readonly int NextLevelUpCount;
        public readonly int NextLevelUpGold;
        /// <summary>
        /// HasIndicator and the properties below stay writable after construction. Neither
        /// constructor sets IsInDeck or IsRecommend, so both start false.
        /// </summary>
        public bool HasIndicator;

        public bool IsNewCard { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public bool IsInDeck { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public bool IsRecommend { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
    }
}
