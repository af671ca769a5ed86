/*
 * One targetting rule: the base the target belongs to, plus lists of filters and ordering steps,
 * all readonly after construction.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel
{
    /// <summary>
    /// ターゲッティング情報
    /// </summary>
    public class TargettingInfo
    {
        /// <summary>
        /// 対象の所属
        /// </summary>
        [JsonProperty, JsonConverter(typeof(StringEnumConverter))]
        public readonly TargettingBase TargettingBase;

        /// <summary>
        /// Each filter is written to JSON as its enum name rather than its number, and TargetOrders
        /// below is handled the same way.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public readonly List<TargettingFilter> Filters;

        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public readonly List<TargetOrder> TargetOrders;

        public TargettingInfo(TargettingBase targettingBase, List<TargettingFilter> filters, List<TargetOrder> targetOrders)
        {
            this.TargettingBase = targettingBase;
            this.Filters = filters;
            this.TargetOrders = targetOrders;
        }
    }
}
