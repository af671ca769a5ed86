/*
 * Execution that resets the given player's last used action to null, undoing what AddUsedAction
 * set.
 */
using Newtonsoft.Json;
using EvtaRel;
using System.Runtime.CompilerServices;
namespace EvtaRel.Duel.Execution {
    public class ClearLastUsedAction : ExecutionBase {
        [JsonProperty]
        private PlayerNo playerNo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ClearLastUsedAction(PlayerNo playerNo) {
            this.playerNo = playerNo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel) {
            var player = duel.GetPlayer(playerNo);
            // Clearing to null means the player has no recorded last action afterwards.
            player.LastUsedAction = null;
        }
    }
}
