/*
 * Turns hiding of the acting player's leader HP on or off by returning a single SetLeaderHideHp
 * execution built from playerNo and active. It is refused in PvP duels, and every other duel type
 * accepts it.
 */
#nullable enable

using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class SetLeaderHideHpScript : DuelActionBase
    {
        [JsonProperty]
        private readonly bool active;

        public SetLeaderHideHpScript(PlayerNo playerNo, bool active): base(playerNo)
        {
            this.active = active;
        }
        
        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            return new List<IExecution>()
            {
                new SetLeaderHideHp(playerNo, active)
            };
        }
    }
}
