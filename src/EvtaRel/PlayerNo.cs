/*
 * Duel sides serialized to JSON by name; Player1 is 0, so it is the default value.
 */
using System;
using Newtonsoft.Json;

namespace EvtaRel
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [Serializable]
    public enum PlayerNo
    {
        Player1,
        Player2,
        Neutral,
        Unoccupied
    }
}
