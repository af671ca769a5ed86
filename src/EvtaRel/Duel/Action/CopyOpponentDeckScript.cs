/*
 * Wraps a deck-copy step as a scripted duel action. Validate allows it only when the duel reports
 * debug use, and Process returns a single execution built from the acting player number, which
 * does the actual copying.
 */
using EvtaRel.Duel.Execution;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class CopyOpponentDeckScript : DuelActionBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public CopyOpponentDeckScript(PlayerNo playerNo) : base(playerNo) { }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override bool Validate(Duel duel)
        {
            // Gated on the debug switch, not on the PvP check that most scripted actions here use.
            return duel.IsDebugUsable;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override List<IExecution> Process(Duel duel)
        {
            var executionList = new List<IExecution>();
            
            var copyOpponentDeck = new Execution.CopyOpponentDeckScript(playerNo);
            executionList.Add(copyOpponentDeck);
            
            return executionList;
        }
    }
}
