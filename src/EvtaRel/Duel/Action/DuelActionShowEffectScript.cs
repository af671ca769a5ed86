/*
 * Script-only action that, outside PvP duels, returns a single ShowEffectScript execution naming
 * an effect; it reads no duel state.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class DuelActionShowEffectScript : DuelActionBase
    {
        /// <summary>
        /// Effect identifier passed through unchanged; nothing here checks that it is non-null or
        /// known.
        /// </summary>
        [JsonProperty]
        private readonly string effectName;

        public DuelActionShowEffectScript(PlayerNo playerNo, string effectName) : base(playerNo)
        {
            this.effectName = effectName;
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }
        
        public override List<IExecution> Process(Duel duel)
        {
            return new List<IExecution>
            {
                new EvtaRel.Duel.Execution.ShowEffectScript(effectName),
            };
        }
    }
}
