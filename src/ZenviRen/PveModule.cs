/*
 * Applies an action to a local duel and passes the resulting executions to presentation. The
 * static AddDuelAction processes the action, applies every execution, and presents the
 * trigger-delimited segments. It then runs trigger rounds until none fire or the duel ends,
 * presenting accumulated executions after any round that contained a presentation trigger. When
 * the SaveObserveData config flag is set, the action and every execution are also recorded in
 * ObserveDataModule.
 */
using System.Linq;

using EvtaRel.Duel.Execution;

namespace ZenviRen
{
    using Melvezo;
    using EvtaRel;
    using EvtaRel.Duel;
    using EvtaRel.Duel.Action;
    using ZenviRen.DuelScene;
    using System.Collections.Generic;
    using UnityEngine;
	using System.Runtime.CompilerServices;

    abstract class PveModule : DuelModule
	{
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected PveModule()
		{
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AddDuelAction(IDuelAction action, EvtaRel.Duel.Duel duel, IPresentationInterpreter interpreter)
        {
			bool saveObserveData = Melvezo.GameSystem.Config.GetBool("SaveObserveData", false);
			if (saveObserveData)
			{
				ObserveDataModule observeDataModule = Melvezo.GameSystem.FindModule<ObserveDataModule>();
				observeDataModule.AddAction(action);
			}
			List<IExecution> executions = EvtaRel.Duel.DuelProcessor.ProcessAction(duel, action);
			foreach (IExecution execution in executions)
			{
				if (saveObserveData)
				{
					ObserveDataModule observeDataModule = Melvezo.GameSystem.FindModule<ObserveDataModule>();
					observeDataModule.AddExecution(execution);
				}
				// Every execution from the action is applied to the duel before any of them is
				// presented.
				EvtaRel.Duel.DuelProcessor.ProcessDuelExecution(duel, execution);
			}
			// Each pass presents and removes the prefix up to, but not including, the second
			// trigger. Example: [A, T1, B, T2, C] gives [A, T1, B], then [T2, C], then an empty
			// list. A list with no trigger at all is left intact for the trigger rounds below.
			while (executions.Count > 0)
			{
				int? splitIndex = null;
				for (int i = 0; i < executions.Count; i++)
				{
					if (executions[i] is PresentationTriggerExecution)
					{
						if (splitIndex.HasValue)
						{
							break;
						}
						splitIndex = i;
					}
					if (splitIndex.HasValue)
					{
						splitIndex++;
					}
				}
				if (!splitIndex.HasValue)
				{
					break;
				}
				List<IExecution> presented = executions.GetRange(0, splitIndex.Value);
				if (interpreter != null)
				{
					interpreter.AddPresentation(presented);
				}
				executions.RemoveRange(0, splitIndex.Value);
			}
			List<IExecution> triggered;
			do
			{
				bool hasPresentationTrigger = false;
				// Rounds repeat while the trigger processor keeps returning executions and the
				// duel has not ended.
				triggered = TriggerProcessor.ProcessTrigger(duel);
				foreach (IExecution execution in triggered)
				{
					if (saveObserveData)
					{
						ObserveDataModule observeDataModule = Melvezo.GameSystem.FindModule<ObserveDataModule>();
						observeDataModule.AddExecution(execution);
					}
					executions.Add(execution);
					EvtaRel.Duel.DuelProcessor.ProcessDuelExecution(duel, execution);
					if (execution is PresentationTriggerExecution)
					{
						hasPresentationTrigger = true;
					}
				}
				// Executions are carried forward across rounds and presented together only after a
				// round that contained a presentation trigger; without an interpreter they are
				// never cleared.
				if (interpreter != null && executions.Any() && hasPresentationTrigger)
				{
					interpreter.AddPresentation(executions);
					executions.Clear();
				}
			}
			while (triggered.Count > 0 && !duel.IsDuelEnd);
			// Whatever is still pending after the last round is presented as one final batch.
			if (interpreter != null && executions.Any())
			{
				interpreter.AddPresentation(executions);
			}
			// The refresh message is only sent during the local player's own main phase.
			if (duel.Phase == Phase.MainPhase && duel.MyPlayerNo == duel.TurnSide)
			{
				DuelSceneMainModule.UpdateAfterUseCardMessage message = new DuelSceneMainModule.UpdateAfterUseCardMessage();
				message.PlayerNo = duel.TurnSide;
				message.Dispatch(null);
			}
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void AddDuelAction(IDuelAction action)
        {
			// Once the duel has ended, every further action is dropped, including the one
			// GiveUpDuel builds.
			if (Duel.IsDuelEnd)
			{
				return;
			}
			PresentationInterpreter presentationInterpreter = Melvezo.GameSystem.ModuleManager.Find<PresentationInterpreter>();
			AddDuelAction(action, Duel, presentationInterpreter);
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void GiveUpDuel()
        {
            DuelActionGiveUpDuel action = new DuelActionGiveUpDuel(Duel.MyPlayerNo);
            AddDuelAction(action);
        }
    }
}
