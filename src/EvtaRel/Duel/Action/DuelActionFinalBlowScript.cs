/*
 * Emits a FinalBlow execution for the stored player outside PvP; Process does no other work.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace EvtaRel.Duel.Action
{
    public class DuelActionFinalBlowScript : DuelActionBase
    {
        /// <summary>
        /// Holds the same value passed to the base constructor. As a public JsonProperty field it
        /// is serialized, and Process reads it in place of the base playerNo.
        /// </summary>
        [JsonProperty] public readonly PlayerNo PlayerNo;
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public DuelActionFinalBlowScript(PlayerNo playerNo_) : base(playerNo_)
        {
            PlayerNo = playerNo_;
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

            executionList.Add(new FinalBlow(PlayerNo));
            
            return executionList;
        }
    }
}
