/*
 * Debug-gated action that raises the acting player's resource count to at least a minimum, never
 * past the player's maximum, using one SetPlayerResourceCount execution that carries the new count
 * and the change.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class SetResourceMinimumScript : DuelActionBase
    {
        [JsonProperty]
        private readonly int minimumCount;

        public SetResourceMinimumScript(PlayerNo playerNo, int minimumCount) : base(playerNo)
        {
            this.minimumCount = minimumCount;
        }
        

        public override bool Validate(Duel duel)
        {
            // Gated only by the duel's debug flag, not by duel type, so it can also pass in PvP
            // duels.
            return duel.IsDebugUsable;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executionList = new List<IExecution>();

            var player = duel.GetPlayer(this.playerNo);
            // Example with max 4: count 2 and minimum 5 give 5, then 4, a change of 2. With max
            // 10, count 6 and minimum 3 stay at 6, a change of 0.
            var afterCount = Math.Max(player.ResourceCount, this.minimumCount);
            afterCount = Math.Min(player.MaxResourceCount, afterCount);
            executionList.Add(new EvtaRel.Duel.Execution.SetPlayerResourceCount(this.playerNo, afterCount,
                afterCount - player.ResourceCount));

            return executionList;
        }
    }
}
