/*
 * Holds an event quest group read from JSON and its runtime form. EventQuestGroupRawData mirrors
 * the JSON fields. EventQuestGroupData copies the text, cover and dates across, and hands the two
 * optional product slots and the exp, gold and gem rewards to ProductData.FromSlots, which builds
 * the reward list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenviRen
{
    /// <summary>
    /// JSON fills these fields directly, the readonly ones included.
    /// </summary>
    [JsonObject(MemberSerialization.Fields)]
    public class EventQuestGroupRawData
    {
        public readonly string Name;

        public readonly string TitleKey;
        public readonly string Title;

        public readonly string DescKey;
        public readonly string Desc;

        public readonly string CoverImagePath;

        /// <summary>
        /// These dates are not nullable, so a date missing from the JSON stays DateTime.MinValue.
        /// </summary>
        public readonly DateTime StartDate;
        public readonly DateTime EndDate;

        /// <summary>
        /// Each slot is a type, a name and a count, and the nullable parts let a slot be left out
        /// of the JSON.
        /// </summary>
        public readonly ProductType? ProductType1;
        public readonly string ProductName1;
        public readonly int? ProductCount1;

        public readonly ProductType? ProductType2;
        public readonly string ProductName2;
        public readonly int? ProductCount2;

        public readonly int RewardExp;

        public readonly int RewardGold;

        public readonly int RewardGem;
    }

    public class EventQuestGroupData
    {
        public readonly string Name;

        public readonly string TitleKey;
        public readonly string Title;

        public readonly string DescKey;
        public readonly string Desc;

        public readonly string CoverImagePath;

        public readonly DateTime StartDate;
        public readonly DateTime EndDate;


        public readonly List<ProductData> ProductDatas;

        public EventQuestGroupData(EventQuestGroupRawData raw)
        {
            Name = raw.Name;
            TitleKey = raw.TitleKey;
            Title = raw.Title;
            DescKey = raw.DescKey;
            Desc = raw.Desc;
            CoverImagePath = raw.CoverImagePath;
            StartDate = raw.StartDate;
            EndDate = raw.EndDate;
            // Both slots and the three reward amounts go in as given, with no filtering here.
            ProductDatas = ProductData.FromSlots(raw.ProductType1, raw.ProductName1, raw.ProductCount1,
                raw.ProductType2, raw.ProductName2, raw.ProductCount2, raw.RewardExp, raw.RewardGold, raw.RewardGem);
        }
    }
}
