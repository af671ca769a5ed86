/*
 * Collects replay data for a duel into one ObserveData object: the duel parameters, timestamped
 * actions and executions. OnRegistered creates the object, and the other methods write into it, so
 * it must run first.
 */
using System;

namespace ZenviRen
{
    using Melvezo;
    using EvtaRel.Duel;
    using EvtaRel.Duel.Action;
    using EvtaRel.Duel.Execution;
    using Newtonsoft.Json;
	using System.Runtime.CompilerServices;

    class ObserveDataModule : Module
	{
		
		[JsonProperty]
		public ObserveData ObserveData;

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ObserveDataModule()
		{
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnRegistered()
		{
			ObserveData = new ObserveData();
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetDuelParameter(DuelParameter duelParameter)
		{
			// The value returned by Clone is stored rather than the caller's instance; if Clone
			// returns something other than a DuelParameter, the cast stores null.
			ObserveData.DuelParameter = duelParameter.Clone() as DuelParameter;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddAction(IDuelAction action)
		{
			// Each action is stamped with local wall-clock time at the moment it is added.
			ObserveData.AddAction(DateTime.Now, action);
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddExecution(IExecution execution)
		{
			ObserveData.AddExecution(execution);
		}
    }
}
