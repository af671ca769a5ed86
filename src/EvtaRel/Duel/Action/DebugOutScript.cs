/*
 * Emits one debug-output execution carrying a stored text, allowed only outside PvP. Process does
 * no work of its own beyond wrapping the string.
 */
using EvtaRel.Duel.Execution;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class DebugOutScript : DuelActionBase
    {
        /// <summary>
        /// This field is public and marked JsonProperty, so the text is serialized with the script
        /// and can also be changed after construction.
        /// </summary>
        [JsonProperty]
        public string debugString;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public DebugOutScript(PlayerNo playerNo, string debugString) : base(playerNo)
        {
            this.debugString = debugString;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override List<IExecution> Process(Duel duel)
        {
            var executionList = new List<IExecution>();
            // The stored string is passed on exactly as it is.
            executionList.Add(new Execution.DebugOutScript(debugString));
            return executionList;
        }
    }
}
