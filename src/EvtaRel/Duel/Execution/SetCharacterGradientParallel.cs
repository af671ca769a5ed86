/*
 * Carries a gradient type, a card id and an on/off switch as serialized fields. Unlike
 * SetCharacterGradient, it has a constructor that fills them.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    public class SetCharacterGradientParallel : ExecutionBase
    {
        [JsonProperty]
        public readonly int GradientType;
        [JsonProperty]
        public readonly int CardID;
        [JsonProperty]
        public readonly bool IsTurnOn;
        public SetCharacterGradientParallel(int gradientType, int cardID, bool isTurnOn) { this.GradientType = gradientType; this.CardID = cardID; this.IsTurnOn = isTurnOn; }
    }
}
