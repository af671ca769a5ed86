/*
 * Describes one trigger: its type, read and written as an enum name, and the presentation it
 * names. CardName is excluded from JSON, so it stays null after deserialization unless assigned.
 */
using EvtaRel.Data;
using IxmeZa;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace ZenviRen.Data
{
    public class Trigger
    {
        [LineHeader("트리거 타입")]
        [JsonConverter(typeof(StringEnumConverter))]
        public TriggerType TriggerType { get; private set; }

        [CustomLabel("연출 이름")]
        [LineHeader("연출 이름")]
        public string PresentationName { get; private set; }

        [JsonIgnore]
        [Visible("")]
        public string CardName;

        public string GetPresentationName()
        {
            return PresentationName;
        }
    }
}
