/*
 * Serializable targetting setup: a list of TargettingInfo entries plus a non-targetting flag, both
 * written by Json.NET through their JsonProperty attributes. The constructor stores the list
 * reference it is given, so later changes to the caller's list show here.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel
{
    /// <summary>
    /// ターゲッティング情報
    /// </summary>
    public class TargettingData
    {
        /// <summary>
        /// カードとスキルのターゲットエンバーを判断するためのターゲテ>ィング情報のリスト
        /// </summary>
        [JsonProperty]
        public readonly List<TargettingInfo> TargettingInfos;
        
        /// <summary>
        /// 非ターゲッティング（インターセプト）
        /// </summary>
        [JsonProperty]
        public bool IsNontargetting;

        /// <summary>
        /// ターゲッティング情報
        /// </summary>
        /// <param name="targettingInfos"></param>
        /// <param name="isNontargetting"></param>
        public TargettingData(List<TargettingInfo> targettingInfos, bool isNontargetting)
        {
            this.TargettingInfos = targettingInfos;
            this.IsNontargetting = isNontargetting;
        }
    }
}
