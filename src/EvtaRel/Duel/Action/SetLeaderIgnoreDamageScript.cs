/*
 * Script-only action that, outside PvP duels, turns the acting player's ignore-damage setting on
 * or off by returning one SetLeaderIgnoreDamage execution.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class SetLeaderIgnoreDamageScript : DuelActionBase
    {
        [JsonProperty]
        private readonly bool ignoreDamage;

        public SetLeaderIgnoreDamageScript(PlayerNo playerNo, bool ignoreDamage) : base(playerNo)
        {
            this.ignoreDamage = ignoreDamage;
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }
        
        public override List<IExecution> Process(Duel duel)
        {
            // True and false both produce this same single execution and differ only in its
            // argument, so switching the setting off goes through the same call.
            return new List<IExecution>
            {
                new EvtaRel.Duel.Execution.SetLeaderIgnoreDamage(playerNo, this.ignoreDamage, true),
            };
        }
    }
}
