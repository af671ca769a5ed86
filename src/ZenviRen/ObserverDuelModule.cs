/*
 * Replays a recorded list of ObserveActions against the duel. SetDuel supplies the list, and
 * StartDuel arms playback at the first action. Each Update, once the scheduled time has passed,
 * the due action's executions are applied in batches and each batch is handed to the presentation
 * interpreter. The next action is then scheduled after the same gap that separated the two
 * recorded timestamps. Giving up or finishing switches to the main menu, and incoming live actions
 * are ignored.
 */
using System;

namespace ZenviRen
{
    using System.Linq;
    using Melvezo;
    using EvtaRel.Duel;
    using EvtaRel.Duel.Action;
    using EvtaRel.Duel.Execution;
    using ZenviRen.DuelScene;
    using Protocol;
    using System.Collections.Generic;
    using UnityEngine;
	using System.Runtime.CompilerServices;

    class ObserverDuelModule : DuelModule
    {
        /// <summary>
        /// True from StartDuel until the last action has been replayed; Update does nothing while
        /// false.
        /// </summary>
        bool isOnProcess;
        
        int actionIndex;

        /// <summary>
        /// Wall-clock time at which the action at actionIndex becomes due.
        /// </summary>
        DateTime processTime;

        List<ObserveAction> actions;

        public bool IsObserveModeShowHand;

        
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ObserverDuelModule()
		{
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetDuel(List<ObserveAction> actions, bool isObserveModeShowHand)
        {
            this.actions = actions;
            IsObserveModeShowHand = isObserveModeShowHand;
        }

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Update()
		{
			if (!isOnProcess)
			{
				return;
			}
			// StartDuel sets processTime to DateTime.MinValue, so the first action runs on the
			// first Update; the list must hold at least one action by then.
			if (processTime <= DateTime.Now)
			{
				List<List<IExecution>> batches = new List<List<IExecution>>();
				List<IExecution> currentBatch = new List<IExecution>();
				bool foundTrigger = false;
				// Each PresentationTriggerExecution after the first closes the current batch and
				// starts the next one, so [A, T1, B, T2, C] becomes [A, T1, B] and [T2, C].
				foreach (IExecution execution in actions[actionIndex].Executions)
				{
					if (execution is PresentationTriggerExecution)
					{
						if (foundTrigger)
						{
							batches.Add(currentBatch);
							currentBatch = new List<IExecution>();
						}
						else
						{
							foundTrigger = true;
						}
					}
					currentBatch.Add(execution);
				}
				// The last batch is always added, so an action with no executions still yields one
				// empty batch.
				batches.Add(currentBatch);
				foreach (List<IExecution> batch in batches)
				{
					ProcessBatch(batch);
				}
				actionIndex++;
				if (actionIndex >= actions.Count)
				{
					isOnProcess = false;
				}
				else
				{
					// Example: recorded stamps 10:00:00 and 10:00:02.5 schedule the next action
					// 2.5 seconds after this Update.
					TimeSpan value = actions[actionIndex].DateTime - actions[actionIndex - 1].DateTime;
					processTime = DateTime.Now + value;
				}
			}
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ProcessBatch(List<IExecution> batch)
		{
			foreach (IExecution execution in batch)
			{
				// The whole batch is applied to duel state before it is presented; with no
				// interpreter registered, state still advances.
				DuelProcessor.ProcessDuelExecution(base.Duel, execution);
			}
			PresentationInterpreter presentationInterpreter = Melvezo.GameSystem.ModuleManager.Find<PresentationInterpreter>();
			presentationInterpreter?.AddPresentation(batch);
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void StartDuel()
		{
			isOnProcess = true;
			actionIndex = 0;
			processTime = DateTime.MinValue;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
       public override void GiveUpDuel()
        {
            new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch(null);
        }

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Finish(PVPResult result, Action success, Action failed)
		{
			new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch(null);
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void AddDuelAction(IDuelAction action)
		{
		}
	}
}
