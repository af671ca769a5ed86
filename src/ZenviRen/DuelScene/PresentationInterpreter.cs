/*
 * Turns a batch of duel executions into presentation shots and queues them on the Scheduler.
 * AddPresentation first looks for a PresentationTriggerExecution whose TriggerShotFactory result
 * is non-empty. With effects on, those shots alone are grouped and scheduled; with the NoFX
 * setting on, they are kept and folded into a pass over every execution. That pass asks QueryShot
 * for one shot per execution and adds shots for the children of each TriggerExecution.
 * ProcessShotGroup then reorders the list, and the shots are scheduled in list order.
 */
using System.Collections.Generic;
using ZenviRen.Presentation;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public class PresentationInterpreter : global::Melvezo.Module,IPresentationInterpreter
    {
        [Injection]
        private DuelSceneMainModule duelScene;
        /// <summary>
        /// Reused on every call. Effects are turned off only when Query succeeds and its value is
        /// exactly the string True; a failed query or any other value keeps them on.
        /// </summary>
        private readonly GraphicsConfigModule.GraphicsConfigQuery graphicsConfigQuery = new GraphicsConfigModule.GraphicsConfigQuery { ConfigType = GraphicsConfigModule.ConfigType.NoFX };

        public void AddPresentation(List<global::EvtaRel.Duel.Execution.IExecution> executions)
        {
            if (executions.IsEmpty())
                return;

            bool nofx = graphicsConfigQuery.Query() && graphicsConfigQuery.ConfigValue.Value == "True";

            bool hasTrigger = false;
            List<PresentationShotBase> shots = null;
            
            foreach (var execution in executions)
            {
                // Only the first trigger that yields at least one shot is used. A trigger whose
                // factory returns null or an empty list lets the loop continue, and that trigger
                // is later queried like any other execution.
                if (execution is global::EvtaRel.Duel.Execution.PresentationTriggerExecution presentation)
                {
                    TriggerShotFactory factory = null;
                    factory = GameSystem.FindModule<TriggerShotFactory>();
                    shots = factory.CreateShot(presentation,executions,duelScene.Duel); 
                    if (shots != null && shots.Count > 0)
                    {
                        ProcessShotGroup(shots);
                        // With effects on, the trigger's shots replace the whole batch: they are
                        // scheduled and the method returns without creating a shot for any other
                        // execution.
                        if (!nofx)
                        {
                            foreach (var shot in shots)
                            {
                                Scheduler.Add(shot);
                            }
                            return;
                        }
                        else
                        {
                            hasTrigger = true;
                            break;
                        }
                    }
                }
            }
            {
                List<PresentationShotBase> batchShots= new List<PresentationShotBase>();
                foreach (var execution in executions)
                {
                    if (execution == null)
                        continue;
                    //trigger 개시할 때 하나하나 실행하지 않고 트리거만 실행해야함
                    if (hasTrigger && execution is global::EvtaRel.Duel.Execution.PresentationTriggerExecution )
                        continue;

                    var query = new PresentationShotFactoryBase.QueryShot(execution, duelScene.Duel);
                    if (query.Query())
                        batchShots.Add(query.Shot);
                    // With NoFX on, the kept trigger shots are appended right after each
                    // TriggerExecution's own shot and before that execution's child shots.
                    if(execution is global::EvtaRel.Duel.Execution.TriggerExecution triggerExecution)
                    {
                        if (hasTrigger)
                        {
                            batchShots.AddRange(shots);
                        }

                        AddChildPresentation(triggerExecution,batchShots);
                    }

                }
                ProcessShotGroup(batchShots);
                foreach (var shot in batchShots)
                {
                    Scheduler.Add(shot);
                }

            }
        }

        private void AddChildPresentation(global::EvtaRel.Duel.Execution.TriggerExecution execution,List<PresentationShotBase> shots)
        {
            foreach (var  trigger in execution.Executions)
            {
                var query = new PresentationShotFactoryBase.QueryShot(trigger, duelScene.Duel);
                if (query.Query())
                    shots.Add(query.Shot);
            }
        }

        /// <summary>
        /// Groups shots by non-empty ShotGroupName, in list order. Only the first member's
        /// ShotGroupType is checked: if it is PlayParallel, RemoveDuration is called on every later
        /// member, and each is moved to the first member's original index. Later members therefore
        /// end up reversed in front of it: [A, X, B, Y, C], with A, B and C in one group, becomes
        /// [C, B, A, X, Y].
        /// </summary>
        private void ProcessShotGroup(List<PresentationShotBase> list)
        {
            Dictionary<string,List<PresentationShotBase>> groups = new Dictionary<string, List<PresentationShotBase>>();
            foreach (var shot in list)
            {
                string group = shot.ShotGroupName;
                if(group.IsNullOrEmpty())
                    continue;
                if (!groups.ContainsKey(group))
                {
                    groups[group] = new List<PresentationShotBase>();
                }
                groups[@group].Add(shot);
            }

            foreach (var groupShots in groups.Values)
            {
                if (groupShots[0].ShotGroupType == ShotGroupType.PlayParallel)
                {
                    var idx = list.IndexOf(groupShots[0]);
                    for (int i = 1; i < groupShots.Count; i++)
                    {
                        groupShots[i].RemoveDuration();
                        list.Remove(groupShots[i]);
                        list.Insert(idx, groupShots[i]);
                    }
                }
                
            }
        }
    }
}
