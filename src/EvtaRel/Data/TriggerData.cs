/*
 * Holds one trigger definition read from JSON: when it fires, what it targets, what action it
 * runs, and parameter maps keyed by index. IsSame decides whether two definitions are equivalent
 * by comparing trigger, action, targeting and only the parameter map at index 0. Name is ignored
 * in that comparison. Clone goes through the copy constructor. OverrideTriggerType is the only way
 * to change Trigger after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using EvtaRel.Duel;

namespace EvtaRel.Data
{
    public partial class TriggerData : ICloneable
    {
        [JsonProperty] public string Name { get; private set; }
        
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public TriggerType Trigger { get; private set; }
        
        [JsonProperty] public TargettingData TargettingData { get; private set; }
        
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public ActionType Action { get; private set; }
        
        [JsonProperty] public Dictionary<int, Dictionary<string, string>> Parameters { get; private set; }
        /// <summary>
        /// Rebuilds the outer and each inner parameter dictionary, so edits to a copy's parameters
        /// don't reach the source. TargettingData is passed on as the same reference, and null
        /// Parameters stays null.
        /// </summary>
        public TriggerData(TriggerData o) : this(o.Name, o.Trigger, o.TargettingData, o.Action, o.Parameters?.ToDictionary(x => x.Key, x => new Dictionary<string, string>(x.Value))) { }
        
        [JsonConstructor]
        public TriggerData(string name, TriggerType trigger, TargettingData targettingData, ActionType action, Dictionary<int, Dictionary<string, string>> parameters)
        {
            Name = name;
            Trigger = trigger;
            TargettingData = targettingData;
            Action = action;
            Parameters = parameters;
        }

        public bool IsSame(TriggerData triggerData)
        {
            if (Trigger != triggerData.Trigger) return false;
            if (Action != triggerData.Action) return false;
            if (!IsSameTargettingData(TargettingData, triggerData.TargettingData)) return false;
            // Only the maps at key 0 are compared. The dictionary indexer throws
            // KeyNotFoundException if either side has no entry 0.
            if (!IsSameParameter(Parameters[0], triggerData.Parameters[0])) return false;

            return true;
        }

        private static bool IsSameTargettingData(TargettingData lvalue, TargettingData rvalue)
        {
            // Targetting infos are matched position by position, so equal infos listed in a
            // different order compare as different.
            if (lvalue.IsNontargetting != rvalue.IsNontargetting) return false;
            var infoCount = lvalue.TargettingInfos.Count;
            if (infoCount != rvalue.TargettingInfos.Count) return false;

            for (var i = 0; i < infoCount; i++)
            {
                var t1 = lvalue.TargettingInfos[i].TargettingBase;
                var t2 = rvalue.TargettingInfos[i].TargettingBase;
                if (t1 != t2) return false;

                var lFilters = lvalue.TargettingInfos[i].Filters;
                var lOrders = lvalue.TargettingInfos[i].TargetOrders;
                var rFilters = rvalue.TargettingInfos[i].Filters;
                var rOrders = rvalue.TargettingInfos[i].TargetOrders;
                // Sorting both sides before SequenceEqual compares the lists as multisets. For
                // example, [A,B] matches [B,A], but [A,A,B] does not match [A,B].
                var isSameOrder = lOrders.OrderBy(x => x).SequenceEqual(rOrders.OrderBy(x => x));
                var isSameFilter = lFilters.OrderBy(x => x).SequenceEqual(rFilters.OrderBy(x => x));
                if (!isSameFilter || !isSameOrder) return false;
            }

            return true;
        }

        private static bool IsSameParameter(Dictionary<string,string> dic, Dictionary<string,string> targetDic)
        {
            // With equal counts, finding every key of dic in targetDic with an equal string value
            // means both maps hold exactly the same pairs.
            if (dic.Count != targetDic.Count) return false;

            foreach (var pair in dic)
            {
                if (!targetDic.ContainsKey(pair.Key)) return false;
                if (pair.Value != targetDic[pair.Key]) return false;
            }

            return true;
        }

        public object Clone()
        {
            var data = new TriggerData(this);
            return data;
        }

        public void OverrideTriggerType(TriggerType type)
        {
            Trigger = type;
        }
    }
}
