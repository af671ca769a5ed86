/*
 * Loads event quest definitions and quest groups from encoded JSON and rebuilds every entry under
 * its original key. Each raw quest record holds numbered objective and product slots as flat
 * fields. EventQuestData turns those into a list of objectives and a list of products. Both files
 * are read before either dictionary is replaced.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using IxmeZa;

namespace ZenviRen
{
    /// <summary>
    /// Fields mode maps JSON keys to fields rather than properties, which is how these readonly
    /// fields get filled.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.Fields)]
    public class EventQuestRawData
    {
        public readonly string Name;
        public readonly string Group;
        public readonly string TitleKey;
        public readonly string DescKey;

        /// <summary>
        /// Slot 1 is non-nullable and always becomes an objective. Slots 2 to 4 are nullable and
        /// count only when their type is set.
        /// </summary>
        public readonly EvtaRel.ObjectiveType ObjectiveType1;
        public readonly string ObjectiveTarget1;
        public readonly string ObjectiveCondition1;
        public readonly int ObjectiveCount1;

        public readonly EvtaRel.ObjectiveType? ObjectiveType2;
        public readonly string ObjectiveTarget2;
        public readonly string ObjectiveCondition2;
        public readonly int? ObjectiveCount2;

        public readonly EvtaRel.ObjectiveType? ObjectiveType3;
        public readonly string ObjectiveTarget3;
        public readonly string ObjectiveCondition3;
        public readonly int? ObjectiveCount3;

        public readonly EvtaRel.ObjectiveType? ObjectiveType4;
        public readonly string ObjectiveTarget4;
        public readonly string ObjectiveCondition4;
        public readonly int? ObjectiveCount4;

        /// <summary>
        /// Product slots and the three reward amounts are passed together to ProductData.FromSlots.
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

    public class EventQuestData
    {
        public readonly string Name;
        public readonly string Group;
        public readonly string TitleKey;
        public readonly string DescKey;
        public readonly List<ZenviRen.Protocol.ObjectiveData> ObjectiveDatas;
        public readonly List<ProductData> ProductDatas;

        public EventQuestData(EventQuestRawData raw)
        {
            Name = raw.Name;
            Group = raw.Group;
            TitleKey = raw.TitleKey;
            DescKey = raw.DescKey;

            // Slot 1 is always filled; slots 2 to 4 only when their type is set.
            ObjectiveDatas = new List<ZenviRen.Protocol.ObjectiveData>
            {
                new ZenviRen.Protocol.ObjectiveData { Type = raw.ObjectiveType1, Target = raw.ObjectiveTarget1, Condition = raw.ObjectiveCondition1, Count = raw.ObjectiveCount1 }
            };
            // Each optional slot is checked on its own, so a gap does not stop later slots from
            // being read. Example: if types 1 and 4 are set, the list holds two objectives, slot 1
            // then slot 4. A slot with a type but a null count gets a Count of 0.
            if (raw.ObjectiveType2.HasValue)
                ObjectiveDatas.Add(new ZenviRen.Protocol.ObjectiveData { Type = raw.ObjectiveType2.Value, Target = raw.ObjectiveTarget2, Condition = raw.ObjectiveCondition2, Count = raw.ObjectiveCount2 ?? 0 });
            if (raw.ObjectiveType3.HasValue)
                ObjectiveDatas.Add(new ZenviRen.Protocol.ObjectiveData { Type = raw.ObjectiveType3.Value, Target = raw.ObjectiveTarget3, Condition = raw.ObjectiveCondition3, Count = raw.ObjectiveCount3 ?? 0 });
            if (raw.ObjectiveType4.HasValue)
                ObjectiveDatas.Add(new ZenviRen.Protocol.ObjectiveData { Type = raw.ObjectiveType4.Value, Target = raw.ObjectiveTarget4, Condition = raw.ObjectiveCondition4, Count = raw.ObjectiveCount4 ?? 0 });

            // FromSlots alone decides how empty product slots and the exp, gold and gem rewards
            // become entries in ProductDatas.
            ProductDatas = ProductData.FromSlots(raw.ProductType1, raw.ProductName1, raw.ProductCount1,
                raw.ProductType2, raw.ProductName2, raw.ProductCount2, raw.RewardExp, raw.RewardGold, raw.RewardGem);
        }
    }

    public class EventQuestDataRepository
    {
        public Dictionary<string, EventQuestGroupData> EventQuestGroupDatas { get; private set; }
        public Dictionary<string, EventQuestData> EventQuestDatas { get; private set; }

        public EventQuestDataRepository()
        {
            Initialize();
        }

        /// <summary>
        /// Both JSON files are loaded before either dictionary is assigned. If the second load
        /// throws, the quest dictionary from a previous call stays in place.
        /// </summary>
        public void Initialize()
        {
            var questRawData = BundleResources.LoadEncodedJson<Dictionary<string, EventQuestRawData>>("Data/EventQuestData");
            var groupRawData = BundleResources.LoadEncodedJson<Dictionary<string, EventQuestGroupRawData>>("Data/EventQuestGroupData");

            // The keys come straight from a source dictionary, so they are already unique and
            // ToDictionary cannot meet a duplicate.
            EventQuestDatas = questRawData.ToDictionary(
                x => x.Key,
                x => new EventQuestData(x.Value)
            );

            // Each group is converted with the EventQuestGroupData constructor and keeps its JSON
            // key.
            EventQuestGroupDatas = groupRawData.ToDictionary(
                x => x.Key,
                x => new EventQuestGroupData(x.Value)
            );
        }
    }
}
