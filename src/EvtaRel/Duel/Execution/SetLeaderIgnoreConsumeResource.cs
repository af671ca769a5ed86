/*
 * Switches a player's ignore-resource-consumption setting on or off by passing
 * IgnoreConsumeResource to the player's SetIgnoreConsumeResource. IsPresentation is serialized
 * with the execution, but Execute does not read it, so it has no effect on duel state here.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class SetLeaderIgnoreConsumeResource : ExecutionBase
    {
        [JsonProperty]
        public readonly PlayerNo PlayerNo;
        [JsonProperty]
        public readonly bool IgnoreConsumeResource;
        [JsonProperty]
        public readonly bool IsPresentation;
        public SetLeaderIgnoreConsumeResource(PlayerNo playerNo, bool ignoreConsumeResource, bool isPresentation) { this.PlayerNo = playerNo; this.IgnoreConsumeResource = ignoreConsumeResource; this.IsPresentation = isPresentation; }

        /// <summary>
        /// リソース消費の無視を設定する
        /// </summary>
        public override void Execute(Duel duel)
        {
            Player player = duel.GetPlayer(PlayerNo);
            player.SetIgnoreConsumeResource(IgnoreConsumeResource);
        }
    }
}
