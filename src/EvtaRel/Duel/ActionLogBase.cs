using Newtonsoft.Json;
using System;

namespace EvtaRel.Duel
{
    /// <summary>
    /// 申告ログ
    /// </summary>
    public class ActionLogBase : ICloneable
    {
        /// <summary>
        /// Fields are readonly and set in the constructor, so a log does not change after it is
        /// made; Json.NET still reads them through JsonProperty.
        /// </summary>
        [JsonProperty]
        public readonly ActionLogType Type;

        [JsonProperty]
        public readonly int Turn;
        public ActionLogBase(ActionLogType type, int turn) { this.Type = type; this.Turn = turn; }

        /// <summary>
        /// The whole object is copied, so a clone of a subclass keeps its type and extra fields.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
