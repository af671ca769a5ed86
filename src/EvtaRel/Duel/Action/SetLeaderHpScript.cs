/*
 * Script-only action that, outside PvP duels, sets the acting player's leader HP to an absolute
 * value, with an optional damage amount, in one SetLeaderHp execution.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class SetLeaderHpScript : DuelActionBase
    {
        [JsonProperty]
        private readonly int hp;
        /// <summary>
        /// Defaults to 0 when the constructor omits it, and is passed on as given, independent of
        /// the HP difference.
        /// </summary>
        [JsonProperty]
        private readonly int damage;
        public SetLeaderHpScript(PlayerNo playerNo, int hp, int damage = 0) : base(playerNo) { this.hp = hp; this.damage = damage; }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            return new List<IExecution>
            {
                new EvtaRel.Duel.Execution.SetLeaderHp(playerNo, hp, damage, true),
            };
        }
    }
}
