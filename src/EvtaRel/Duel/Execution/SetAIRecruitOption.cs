/*
 * Registers a recruit option for a named card with one AI player. The player is looked up by
 * number when the execution runs, and the card name and option are passed unchanged to
 * AddRecruitOption.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class SetAIRecruitOption : ExecutionBase
    {
        public override void Execute(Duel duel)
        {
            var aiPlayer = duel.GetAIPlayer(aiPlayerNo);
            aiPlayer.AddRecruitOption(this.cardName, this.option);
        }

        [JsonProperty]
        private readonly PlayerNo aiPlayerNo;

        [JsonProperty]
        private readonly string cardName;

        [JsonProperty]
        private readonly RecruitOption option;
        public SetAIRecruitOption(PlayerNo aiPlayerNo, string cardName, RecruitOption option) { this.aiPlayerNo = aiPlayerNo; this.cardName = cardName; this.option = option; }
    }
}
