/*
 * Carries a gradient type, a card id and an on/off switch as serialized fields, and has no other
 * members.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    public class SetCharacterGradient : ExecutionBase
    {
        [JsonProperty]
        public readonly int GradientType;
        [JsonProperty]
        public readonly int CardID;
        [JsonProperty]
        public readonly bool IsTurnOn;
    }
}
