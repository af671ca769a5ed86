/*
 * Script-only action that, outside PvP duels, switches the acting player's ignore-consume-resource
 * setting on or off. When turning it on, it lists a refill to the maximum resource count first. In
 * both cases it flags the duel for a match state update while building the list.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class SetLeaderIgnoreConsumeResourceScript : DuelActionBase
    {
        [JsonProperty]
        private readonly bool ignoreConsumeResource;

        public SetLeaderIgnoreConsumeResourceScript(PlayerNo playerNo, bool ignoreConsumeResource) : base(playerNo)
        {
            this.ignoreConsumeResource = ignoreConsumeResource;
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }
        
        public override List<IExecution> Process(Duel duel)
        {
            var executionList = new List<IExecution>();

            // ignoreConsumeResourceを有効にしたプレイヤーのリソースを上限まで回復する処理
            if (this.ignoreConsumeResource)
            {
                var player = duel.GetPlayer(playerNo);
                // This amount is reported as the change: with 3 of 7 the execution sets 7 and
                // reports 4, and a full player gives 0.
                var addAmount = player.MaxResourceCount - player.ResourceCount;

                executionList.Add(new EvtaRel.Duel.Execution.SetPlayerResourceCount(playerNo, player.MaxResourceCount,
                    addAmount));
            }

            executionList.Add(new EvtaRel.Duel.Execution.SetLeaderIgnoreConsumeResource(playerNo, this.ignoreConsumeResource, true));
            // Set inside Process itself, before the returned list is handled, for both the on and
            // off cases.
            duel.NeedMatchStateUpdate = true;

            return executionList;
        }
    }
}
