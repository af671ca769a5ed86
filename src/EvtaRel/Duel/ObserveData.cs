/*
 * Builds a serializable observation record of a duel. AddAction opens a new timestamped entry, and
 * each AddExecution attaches to the newest entry. At least one action must be added first, or the
 * index -1 throws.
 */
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel
{
    public class ObserveData
    {
        [JsonProperty]
        public List<ObserveAction> ObserveActions;

        [JsonProperty]
        public DuelParameter DuelParameter;

        /// <summary>
        /// JSON deserialization also uses this constructor; the list starts empty so adds work on a
        /// fresh instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public ObserveData()
        {
            ObserveActions = new List<ObserveAction>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAction(DateTime dateTime, IDuelAction action)
        {
            ObserveActions.Add(new ObserveAction(dateTime, action));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddExecution(IExecution execution)
        {
            int workIndex;

            // A trigger execution is stored as a new TriggerExecution with the same fields but a
            // copied execution list, so later additions to the original list do not appear in the
            // record.
            if (execution is TriggerExecution) // TriggerExecution 인 경우 별도 저장
            {
                workIndex = ObserveActions.Count - 1;
                TriggerExecution triggerExecution = (TriggerExecution)execution;
                List<IExecution> executionsForObserve = new List<IExecution>();

                foreach (IExecution exec in triggerExecution.Executions)
                    executionsForObserve.Add(exec);

                TriggerExecution tmpTriggerExecution = new TriggerExecution(triggerExecution.SourceCardId, triggerExecution.SourceCardName, 
                    triggerExecution.TriggerType, triggerExecution.ActionType, triggerExecution.Targets, triggerExecution.LastPosition, executionsForObserve, triggerExecution.PlayerNo, triggerExecution.HasBattleLog);
                ObserveActions[workIndex].Executions.Add(tmpTriggerExecution);
            }
            else
                ObserveActions[ObserveActions.Count - 1].Executions.Add(execution);
        }
    }
}
