/*
 * Script-only action that, outside PvP duels, raises the acting player's leader HP by a fixed
 * amount through one SetLeaderHp execution.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class SetLeaderHpRecoverScript : DuelActionBase
    {
        [JsonProperty]
        private readonly int recoverHp;

        public SetLeaderHpRecoverScript(PlayerNo playerNo, int recoverHp) : base(playerNo)
        {
            this.recoverHp = recoverHp;
        }
        
        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            var player = duel.GetPlayer(playerNo);
            // The sum is not capped against any maximum here: HP 10 with recoverHp 5 gives 15, and
            // 0 is passed as the damage argument.
            var hp = player.HP + this.recoverHp;
            
            return new List<IExecution>
            {
                new EvtaRel.Duel.Execution.SetLeaderHp(playerNo, hp, 0, true)
            };
        }
    }
}
