/*
 * Describes one product or reward entry with a type, name, count and optional image, none of which
 * can change after construction. FromSlots builds a list of these from a data row. GetDisplayName
 * turns an entry into localized text, with a key chosen by its type. For random boxes and cards,
 * that key is looked up in the shared Data.DB repositories. Any type without a case falls back to
 * the raw name.
 */
using System;
using System.Linq;


namespace ZenviRen
{
    public class ProductData
    {
        public readonly ProductType Type;
        public readonly string      Name;
        public readonly int         Count;
        public readonly string      Image;

        public ProductData(ProductType type, string name, int count, string image = null)
        {
            Type = type;
            Name = name;
            Count = count;
            Image = image;
        }

        /// <summary>
        /// The filled product slots and the exp / gold / gem rewards of a data row, in that order;
        /// empty slots and zero rewards are skipped.
        /// </summary>
        internal static System.Collections.Generic.List<ProductData> FromSlots(
            ProductType? type1, string name1, int? count1, ProductType? type2, string name2, int? count2,
            int rewardExp, int rewardGold, int rewardGem)
        {
            var list = new System.Collections.Generic.List<ProductData>();
            // A slot counts as filled when its type is set. A missing count means 1, and the name
            // is used as given, even if it is null.
            if (type1.HasValue) list.Add(new ProductData(type1.Value, name1, count1 ?? 1));
            if (type2.HasValue) list.Add(new ProductData(type2.Value, name2, count2 ?? 1));
            // Gold and gem both use ProductType.Cash and differ only by name, which GetDisplayName
            // matches by substring. For example, card slot "A" with no count plus 50 gold gives
            // [Card "A" 1, Cash "Gold" 50].
            if (rewardExp > 0) list.Add(new ProductData(ProductType.Exp, "Exp", rewardExp));
            if (rewardGold > 0) list.Add(new ProductData(ProductType.Cash, "Gold", rewardGold));
            if (rewardGem > 0) list.Add(new ProductData(ProductType.Cash, "Gem", rewardGem));
            return list;
        }

        public string GetDisplayName()
        {
            switch (this.Type)
            {
                // Name is the key into RandomBoxDataRepository, and that box's DisplayNameKey is
                // the text that gets translated.
                case ProductType.RandomBox : 
                return
                    Data.DB.LocalizationDataRepository.TranslateText(Data.DB.RandomBoxDataRepository.GetRandomBoxData(this.Name).DisplayNameKey)
                    ; 
                // The key is built from the name, so Name "X" is translated from "Text/Reward/X".
                case ProductType.Money     :
                    return
                    Data.DB.LocalizationDataRepository.TranslateText($"Text/Reward/{this.Name}")
                    ; 
                case ProductType.Cash : 
                    // "Gem" is checked before "Gold" with a case-sensitive match, so a name
                    // containing both is shown as Gem. Any other Cash name is returned
                    // untranslated.
                    if (this.Name.Contains("Gem"))
                    {
                        return Data.DB.LocalizationDataRepository.TranslateText("Text/Reward/Gem");
                    }
                    else if (this.Name.Contains("Gold"))
                    {
                        return Data.DB.LocalizationDataRepository.TranslateText("Text/Reward/Gold");
                    }
                    else
                        return this.Name;
                case ProductType.Card:
                    // Name is the key into CardDataRepository, and the card's currentAliasKey is
                    // translated.
                    return Data.DB.LocalizationDataRepository.TranslateText(Data.DB.CardDataRepository.GetCardData(this.Name).currentAliasKey);
            }
            // Reached for Exp and any other type without a case above, which all show the raw
            // name.
            return this.Name;
        }
        
        public string GetDisplayNameWithCount()
        {
            string result = this.GetDisplayName();
            // Counts of 1 or less show the bare name. For example, Count 3 on a name shown as
            // "Gold" gives "Gold x3".
            if(this.Count > 1)
            {
                result += " x" + this.Count;
            }

            return result;
        }
    }
}
