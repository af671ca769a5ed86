/*
 * Execution naming which player goes first; applying it changes nothing, so the choice exists only
 * in the serialized FirstPlayerNo.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
namespace EvtaRel.Duel.Execution {
    internal class CoinToss : ExecutionBase {
        [JsonProperty]
        public readonly PlayerNo FirstPlayerNo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public CoinToss(PlayerNo firstPlayerNo) {
            FirstPlayerNo = firstPlayerNo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel) {
        }
    }
}
