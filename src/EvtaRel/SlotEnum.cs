/*
 * Twelve board slots serialized to JSON by name; each value is one less than its number, so Slot1
 * is 0.
 */
using System;
using Newtonsoft.Json;

namespace EvtaRel
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [Serializable]
    public enum SlotEnum
    {
        Slot1,
        Slot2,
        Slot3,
        Slot4,
        Slot5,
        Slot6,
        Slot7,
        Slot8,
        Slot9,
        Slot10,
        Slot11,
        Slot12,
    }
}
