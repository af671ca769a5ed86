/*
 * Holds one chat entry (type, time, string data and a settable index), plus a notification record
 * that carries a chat index and an update flag.
 */
using SilvervineServerEngine;
using System.Collections.Generic;

namespace EvtaRel
{
    public sealed class ChatItem
    {
        /// <summary>
        /// 種類
        /// </summary>
        public readonly string Type;

        /// <summary>
        /// 日時
        /// </summary>
        public readonly Timestamp Time;

        /// <summary>
        /// データ
        /// </summary>
        public readonly List<string> data;

        /// <summary>
        /// インデックス
        /// </summary>
        public long? Index;
        
        /// <summary>
        /// Newtonsoft.Json uses this constructor when reading, matching JSON properties to its
        /// parameters by name.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ChatItem(string type, Timestamp time, IEnumerable<string> data) { Type = type; Time = time; this.data = new List<string>(data); }
    }

    public class ChatNotification
    {
        public long ChatIndex { get; private set; }
        public bool Update { get; private set; }
    }
}
