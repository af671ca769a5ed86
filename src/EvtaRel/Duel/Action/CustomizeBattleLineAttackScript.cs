/*
 * Turns six presentation settings for the battle-line attack into one execution outside PvP.
 * Process copies the stored values into the execution unchanged, in constructor order, with no
 * checks, so a null overrideLastAttacker is passed on as null.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class CustomizeBattleLineAttackScript : DuelActionBase
    {
        /// <summary>
        /// The JsonProperty marks let Newtonsoft.Json store and restore these private readonly
        /// fields, so the settings survive serialization of the script.
        /// </summary>
        [JsonProperty] private readonly bool useLeaderPopup;
        [JsonProperty] private readonly bool useGroupPanel;
        [JsonProperty] private readonly bool useSideCutIn;
        [JsonProperty] private readonly bool useLastCutIn;
        [JsonProperty] private readonly string overrideLastAttacker;
        [JsonProperty] private readonly bool active;
        public CustomizeBattleLineAttackScript(PlayerNo playerNo, bool useLeaderPopup, bool useGroupPanel, bool useSideCutIn, bool useLastCutIn, string overrideLastAttacker, bool active) : base(playerNo) { this.useLeaderPopup = useLeaderPopup; this.useGroupPanel = useGroupPanel; this.useSideCutIn = useSideCutIn; this.useLastCutIn = useLastCutIn; this.overrideLastAttacker = overrideLastAttacker; this.active = active; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override List<IExecution> Process(Duel duel)
        {
            // The list always holds exactly this one execution.
            var executions = new List<IExecution>
                {   new Execution.CustomizeBattleLineAttack(useLeaderPopup, useGroupPanel, useSideCutIn, useLastCutIn, overrideLastAttacker, active) };

            return executions;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override bool Validate(Duel duel)
        {
            // Only non-PvP duels may run this.
            return !duel.DuelType.IsPvp();
        }
    }
}
