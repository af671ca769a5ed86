/*
 * Turn phases serialized to JSON by name through StringEnumConverter; TurnBeginPhase is 0, and
 * Unknown is last at 5.
 */
using System;
using Newtonsoft.Json;
using Sirenix.OdinInspector;

namespace EvtaRel
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [Serializable]
    public enum Phase
    {
        TurnBeginPhase,
        EveryTurnTriggerPhase,
        MainPhase,
        DrawPhase,
        TurnEndPhase,
        Unknown,
    }
}
