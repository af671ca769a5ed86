/*
 * Draws a set number of cards for the acting player outside PvP, then clears that player's
 * hand-card replace flag. Process appends the calculator's draw executions first and the flag
 * removal after them.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace EvtaRel.Duel.Action
{
    /// <summary>
    /// The class is internal, so only code in the same assembly can construct it.
    /// </summary>
    internal class FillHandCardsScript: DuelActionBase
    {
        [JsonProperty] private readonly int count;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public FillHandCardsScript(PlayerNo playerNo, int count): base(playerNo)
        {
            this.count = count;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            // count goes to the calculator as is; no clamp against hand or library size is done
            // here.
            executions.AddRange(DuelCalculator.CreateDrawCardExecutions(duel, playerNo, count, false));
            executions.Add(new RemoveHandCardReplaceFlag(playerNo));
            
            return executions;
        }
    }
}
