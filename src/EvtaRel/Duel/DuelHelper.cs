/*
 * Cloneable record types for a duel: per-player counters grouped by objective type and target
 * string, snapshots of used and triggered event cards, a zone of used card ids, and a string-keyed
 * tree of nested records. Each type gets its copy either from a copy constructor called by Clone
 * or by rebuilding from its fields. How deep the copy goes differs by type: PlayerRecords gets new
 * inner dictionaries, UsedTriggerEventCardInfo keeps the same target list, and UsedZone copies ids
 * into a zone built on a deck and token list the caller passes in.
 */
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvtaRel.Duel
{
    public partial class PlayerRecords : ICloneable
    {
        /// <summary>
        /// Deserialization path: the given dictionary is stored as is, not copied, so later
        /// Increase calls change the caller's object.
        /// </summary>
        [JsonConstructor]
        public PlayerRecords(Dictionary<ObjectiveType, Dictionary<string, int>> data)
        {
            Data = data;
        }

        /// <summary>
        /// Starts with no objective types, so both Get overloads return 0 until Increase adds a
        /// type.
        /// </summary>
        public PlayerRecords()
        {
            Data = new Dictionary<ObjectiveType, Dictionary<string, int>>();
        }

        public Dictionary<ObjectiveType, Dictionary<string, int>> Data { get; private set; }
        /// <summary>
        /// Builds a new outer dictionary and a new inner dictionary for each type, so Increase on
        /// the copy leaves the source's counts unchanged.
        /// </summary>
        public PlayerRecords(PlayerRecords o) : this(o.Data.ToDictionary(x => x.Key, x => new Dictionary<string, int>(x.Value))) { }

        public int Get(ObjectiveType type, string target)
        {
            if (Data.ContainsKey(type))
            {
                // Keys are unique, so this sums at most one entry: with {"A":2,"B":3} and target
                // "B" it gives 3, and it gives 0 for a target that is absent.
                return Data[type].Where(x => x.Key == target).Sum(x => x.Value);
            }
            else
            {
                return 0;
            }
        }

        public int Get(ObjectiveType type)
        {
            if (Data.ContainsKey(type))
            {
                // Total over every target of the type, e.g. {"A":2,"B":3} gives 5.
                return Data[type].Sum(x => x.Value);
            }
            return 0;
        }
        
        /// <summary>
        /// Creates the type's inner dictionary and the target's entry on first use, then adds count
        /// to any existing value; a negative count lowers the value.
        /// </summary>
        public void Increase(ObjectiveType type, string target, int count = 1)
        {
            if (Data.ContainsKey(type) == false)
            {
                Data.Add(type, new Dictionary<string, int>());
            }

            Dictionary<string, int> typeKeyValuePairs = Data[type];

            if (typeKeyValuePairs.ContainsKey(target))
            {
                typeKeyValuePairs[target] = typeKeyValuePairs[target] + count;
            }
            else
            {
                typeKeyValuePairs.Add(target, count);
            }
        }

        public object Clone()
        {
            return new PlayerRecords(this);
        }
    }

    public class UsedEventCardInfo : ICloneable
    {
        [JsonConstructor]
        public UsedEventCardInfo(PlayerNo playerNo, SlotEnum? slotEnum, int cardId)
        {
            this.playerNo = playerNo;
            this.slotEnum = slotEnum;
            this.cardId = cardId;
        }

        public readonly PlayerNo playerNo;
        public readonly SlotEnum? slotEnum;
        public readonly int cardId;

        /// <summary>
        /// Every field is a readonly value, so the clone is independent of the source.
        /// </summary>
        public object Clone()
        {
            return new UsedEventCardInfo(playerNo, slotEnum, cardId);
        }
    }

    public class UsedTriggerEventCardInfo : ICloneable
    {
        [JsonConstructor]
        public UsedTriggerEventCardInfo(int originalCardId, PlayerNo playerNo, List<TargetInfo> targets, int cardId)
        {
            OriginalCardId = originalCardId;
            PlayerNo = playerNo;
            Targets = targets;
            CardId = cardId;
        }

        public readonly int OriginalCardId;
        public readonly PlayerNo PlayerNo;
        public readonly List<TargetInfo> Targets;
        public readonly int CardId;

        public object Clone()
        {
            // Passes the same Targets list reference, so the clone and the source share one list.
            return new UsedTriggerEventCardInfo(OriginalCardId, PlayerNo, Targets, CardId);
        }
    }

    public class UsedZone : CardContainer
    {
        public UsedZone(Deck deck, List<CardDesc> tokenCardList) : base(deck, tokenCardList)
        {
            
        }

        public void RemoveAt(int index)
        {
            // Index is a position in CardIdList; List.RemoveAt throws ArgumentOutOfRangeException
            // outside 0..Count-1.
            CardIdList.RemoveAt(index);
        }

        /// <summary>
        /// The new zone is built on the deck and token list given here, not on this zone's, and
        /// then takes this zone's card ids in the same order.
        /// </summary>
        public UsedZone Clone(Deck deck, List<CardDesc> tokenCardList)
        {
            var newZone = new UsedZone(deck, tokenCardList);
            newZone.CardIdList.AddRange(CardIdList);
            return newZone;
        }
    }

    public partial class Records : ICloneable
    {
        public Dictionary<string, Records> DataDic = new Dictionary<string, Records>();
        public List<string> DataList = new List<string>();
        public Records(int data) { Data = data; }
        /// <summary>
        /// DataList gets a new list; DataDic is copied through CopyCollection.Clone, and Data is
        /// copied as a value.
        /// </summary>
        public Records(Records o) : this(CopyCollection.Clone(o.DataDic), o.Data, new List<string>(o.DataList)) { }

        /// <summary>
        /// Data starts at 0, so it ends equal to value (1 by default); DataDic stays the empty
        /// dictionary from its initializer.
        /// </summary>
        public Records(List<string> dataList, int value = 1)
        {
            DataList.AddRange(dataList);
            Data += value;
        }

        /// <summary>
        /// The field initializers run first, but the collections given here replace them and are
        /// stored without copying.
        /// </summary>
        [JsonConstructor]
        public Records(Dictionary<string, Records> dataDic, int data, List<string> dataList)
        {
            DataDic = dataDic;
            Data = data;
            DataList = dataList;
        }

        public int Data { get; set; }

        public object Clone()
        {
            return new Records(this);
        }
    }
}
