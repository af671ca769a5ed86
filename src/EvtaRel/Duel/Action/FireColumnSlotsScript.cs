/*
 * Fires a column of slots outside PvP by passing the stored column and direction flag to one
 * FireColumnSlots execution.
 */
using System;
using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class FireColumnSlotsScript : DuelActionBase
    {
        /// <summary>
        /// These are public JsonProperty fields, serialized with the script. Process passes them on
        /// with no range check on Column.
        /// </summary>
        [JsonProperty] public int Column;
        [JsonProperty] public bool Reverse;
        public FireColumnSlotsScript(PlayerNo playerNo, int column, bool reverse) : base(playerNo) { this.Column = column; this.Reverse = reverse; }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            
            // The list always holds exactly this single execution.
            executions.Add(new FireColumnSlots(Column, Reverse));
            
            return executions;
        }
    }
}
