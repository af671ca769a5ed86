/*
 * A debug-only script that adds resources to a player and can cap the result at the player's
 * maximum. Process computes the new total and emits one SetPlayerResourceCount execution with both
 * the total and the actual change.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class AddResourceScript : DuelActionBase
    {
        [JsonProperty] private readonly int additionalResourceCount;
        [JsonProperty] private readonly bool clamp;
        public AddResourceScript(PlayerNo playerNo, int additionalResourceCount, bool clamp) : base(playerNo) { this.additionalResourceCount = additionalResourceCount; this.clamp = clamp; }

        public override bool Validate(global::EvtaRel.Duel.Duel duel)
        {
            return duel.IsDebugUsable;
        }

        public override System.Collections.Generic.List<Execution.IExecution> Process(global::EvtaRel.Duel.Duel duel)
        {
            var executions = new System.Collections.Generic.List<Execution.IExecution>();
            Player player = duel.GetPlayer(playerNo);
            // Example: 3 resources plus 5 gives 8. With clamp on and a maximum of 6, the total
            // becomes 6.
            int resourceCount = player.ResourceCount + additionalResourceCount;
            if (clamp == true)
                resourceCount = System.Math.Min(resourceCount, player.MaxResourceCount);

            // The delta is worked out after clamping. In the example it is 3 with clamp and 5
            // without, so it shows the real change.
            executions.Add(new Execution.SetPlayerResourceCount(playerNo, resourceCount, resourceCount - player.ResourceCount, -1, false));
            return executions;
        }
    }
}
