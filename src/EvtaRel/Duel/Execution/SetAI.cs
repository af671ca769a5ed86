/*
 * Switches one AI-controlled player's AI mode. On execution it looks that player up by number in
 * the duel and overwrites its mode with the stored value.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class SetAI : ExecutionBase
    {
        public override void Execute(Duel duel)
        {
            var aiPlayer = duel.GetAIPlayer(this.aiPlayerNo);
            aiPlayer.AIMode = this.aiMode;
        }

        [JsonProperty]
        private readonly PlayerNo aiPlayerNo;

        [JsonProperty]
        private readonly AI.AIMode aiMode;
        public SetAI(PlayerNo aiPlayerNo, AI.AIMode aiMode) { this.aiPlayerNo = aiPlayerNo; this.aiMode = aiMode; }
    }
}
