/*
 * Ends the duel through a single EndDuel execution for the acting player, stamped with the current
 * UTC time. Validate allows it only when the duel reports debug use.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace EvtaRel.Duel.Action
{
    public class DuelActionForceDuelWinScript : DuelActionBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public DuelActionForceDuelWinScript(PlayerNo playerNo) : base(playerNo) {}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override bool Validate(Duel duel)
        {
            return duel.IsDebugUsable;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override List<IExecution> Process(Duel duel)
        {
            // The timestamp is taken when Process runs, not when the action was created.
            var executions = new List<IExecution> { new EndDuel(playerNo, DateTime.UtcNow, false) };

            return executions;
        }
    }
}
