/*
 * Script-only action that, outside PvP duels, sets the acting player's leader HP to a percentage
 * of its current value and lists a named damage presentation before the HP change.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class SetLeaderHpPercentScript : DuelActionBase
    {
        [JsonProperty] private readonly float percent;

        [JsonProperty] private readonly string presentationName;
        public SetLeaderHpPercentScript(PlayerNo playerNo, float percent, string presentationName) : base(playerNo) { this.percent = percent; this.presentationName = presentationName; }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            var player = duel.GetPlayer(playerNo);
            // Float math followed by truncation toward zero: HP 25 at percent 50 gives 12.5, which
            // is stored as 12; a percent above 100 raises HP.
            var hp = (int)((player.HP * percent) * 0.01f);
            // Size of the change in either direction: 25 down to 12 gives 13, and 25 at percent
            // 150 gives 37, a change of 12.
            var effectHealHp = Math.Abs(player.HP - hp);

            return new List<IExecution>
            {
                new EvtaRel.Duel.Execution.LeaderDamagedPresentation(this.playerNo, presentationName),
                new EvtaRel.Duel.Execution.SetLeaderHp(playerNo, hp, effectHealHp, true),
            };
        }
    }
}
