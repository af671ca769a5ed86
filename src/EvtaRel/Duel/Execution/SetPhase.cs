/*
 * Sets the duel's current phase. StringEnumConverter writes Phase as its name in JSON rather than
 * a number. PlayerNo is serialized, but Execute does not use it.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class SetPhase : ExecutionBase
    {
        [JsonProperty]
        public readonly PlayerNo PlayerNo;
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public readonly Phase Phase;
        public SetPhase(PlayerNo playerNo, Phase phase) { this.PlayerNo = playerNo; this.Phase = phase; }

        /// <summary> 実行 </summary>
        public override void Execute(Duel duel)
        {
            duel.Phase = Phase;
        }
    }
}
