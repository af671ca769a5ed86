/*
 * Script-only action that, outside PvP duels, sets the acting player's leader maximum HP through
 * one SetLeaderMaxHp execution; current HP is neither read nor changed here.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class SetLeaderMaxHpScript : DuelActionBase
    {
        /// <summary>
        /// An absolute new maximum, not a delta; no range check is made before it is passed on.
        /// </summary>
        [JsonProperty]
        private readonly int maxHp;

        public SetLeaderMaxHpScript(PlayerNo playerNo, int maxHp) : base(playerNo)
        {
            this.maxHp = maxHp;
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            return new List<IExecution>
            {
                new EvtaRel.Duel.Execution.SetLeaderMaxHp(playerNo, this.maxHp),
            };
        }
    }
}
