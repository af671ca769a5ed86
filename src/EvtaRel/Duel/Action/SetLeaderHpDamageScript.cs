/*
 * Script-only action that, outside PvP duels, lowers the acting player's leader HP by a fixed
 * damage amount through one SetLeaderHp execution.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class SetLeaderHpDamageScript : DuelActionBase
    {
        [JsonProperty]
        private readonly int damage;

        public SetLeaderHpDamageScript(PlayerNo playerNo, int damage) : base(playerNo)
        {
            this.damage = damage;
        }
        
        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            var player = duel.GetPlayer(playerNo);
            // The target is taken from the current HP and is not clamped here: HP 20 with damage 5
            // gives 15, and HP 3 with damage 5 gives -2. The raw damage is passed alongside it.
            var hp = player.HP - this.damage;
            
            return new List<IExecution>
            {
                new EvtaRel.Duel.Execution.SetLeaderHp(playerNo, hp, this.damage, true),
            };
        }
    }
}
