/*
 * Execution that counts a knockout for a player in their records, keyed by the attack type's name.
 */
using Newtonsoft.Json;
using EvtaRel;
using System.Runtime.CompilerServices;
namespace EvtaRel.Duel.Execution {
    internal class AddKoCount : ExecutionBase {
        [JsonProperty]
        private readonly PlayerNo playerNo;
        [JsonProperty]
        private readonly PlayerNo knockoutCharacterController;
        [JsonProperty]
        private readonly AttackedType reason;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel) {
            // Knocking out a character that the same player controls is not counted.
            if (playerNo == knockoutCharacterController) {
                return;
            }
            var player = duel.GetPlayer(playerNo);
            // The enum member's name becomes the record key, so each attack type is tallied
            // separately.
            player.Records.Increase(ObjectiveType.Knockout, reason.ToString());
        }
    }
}
