/*
 * Execution that sets which action the given player used last.
 */
using Newtonsoft.Json;
using EvtaRel;
using System.Runtime.CompilerServices;
namespace EvtaRel.Duel.Execution {
    internal class AddUsedAction : ExecutionBase {
        [JsonProperty]
        private readonly PlayerNo playerNo;
        [JsonProperty]
        private readonly LastUsedAction usedAction;
        public AddUsedAction(PlayerNo playerNo, LastUsedAction usedAction) { this.playerNo = playerNo; this.usedAction = usedAction; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel) {
            var player = duel.GetPlayer(playerNo);
            // This replaces any earlier value rather than adding to it; ClearLastUsedAction sets
            // it back to null.
            player.LastUsedAction = usedAction;
        }
    }
}
