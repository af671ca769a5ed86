/*
 * Holds one unlock table entry, filled from its fields: the feature and notice key, condition
 * thresholds, and whether all or any conditions must pass.
 */
using Newtonsoft.Json;

namespace ZenviRen.Unlock
{
    [JsonObject(MemberSerialization.Fields)]
    public class UnlockData
    {
        public readonly string Name;
        public readonly string Type;
        public readonly string Feature;
        public readonly string NoticeKey;
        public readonly int? PlayerLevel;
        public readonly int? StageClear;
        public readonly int? SubQuestChapter;
        public readonly int? SubQuestClearCount;
        public readonly bool IsAND;
    }
}
