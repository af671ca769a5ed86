/*
 * Script-only action that, outside PvP duels, passes maxHandAfterDrawCount for the acting player
 * to one SetMaxHandAfterDraw execution.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class SetMaxHandAfterDraw : DuelActionBase
    {
        [JsonProperty]
        private readonly int maxHandAfterDrawCount;

        public SetMaxHandAfterDraw(PlayerNo playerNo, int maxHandAfterDrawCount) : base(playerNo)
        {
            this.maxHandAfterDrawCount = maxHandAfterDrawCount;
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            // Fully qualified because this action class and the execution share the name
            // SetMaxHandAfterDraw in different namespaces, and the bare name would resolve to this
            // class.
            return new List<IExecution>
            {
                new EvtaRel.Duel.Execution.SetMaxHandAfterDraw(this.playerNo, maxHandAfterDrawCount),
            };
        }
    }
}
