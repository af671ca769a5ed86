using System;
using Newtonsoft.Json;
using SilvervineServerEngine;

namespace EvtaRel
{
    /// <summary>
    /// Key of a quest row: the quest type, the quest (or group) name and the index of a mission within it.
    /// Its raw value is "Type/Name/Index"; the name may itself contain '/'.
    /// </summary>
    [JsonConverter(typeof(CustomClassFieldConverter<QuestKey, string>))]
    public class QuestKey : ICustomKeyType, ICustomFieldType<string>, IEquatable<QuestKey>
    {
        public QuestType Type { get; private set; }
        public string Name { get; private set; }
        public int Index { get; private set; }

        public string RawValue => Type.RawValue + "/" + Name + "/" + Index;

        public QuestKey(QuestType type, string name, int index = 0)
        {
            Type = type;
            Name = name;
            Index = index;
        }

        public static QuestKey FromRawValue(string rawValue)
        {
            var first = rawValue.IndexOf('/');
            var last = rawValue.LastIndexOf('/');
            if (first < 0 || last == first)
                throw new ArgumentException("QuestKey 형식이 아닙니다: " + rawValue);
            return new QuestKey(QuestType.FromRawValue(rawValue.Substring(0, first)), rawValue.Substring(first + 1, last - first - 1), int.Parse(rawValue.Substring(last + 1)));
        }

        public bool Equals(QuestKey other) => other is not null && RawValue == other.RawValue;
        public override bool Equals(object obj) => Equals(obj as QuestKey);
        public override int GetHashCode() => RawValue.GetHashCode();
        public override string ToString() => RawValue;
    }
}
