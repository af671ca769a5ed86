/*
 * Builds the Agamotto token-summon timeline in the constructor. The trigger start effect comes
 * first, then the shot of each pre-merge execution in list order, then the summon message for the
 * targets. The trigger duration is added last.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class AgamottoSummonTokenTriggerShot : TriggerShotBase
    {
        public AgamottoSummonTokenTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, List<IExecution> preMerge, Duel duel)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                From = from, Trigger = trigger
            });

            foreach (var execution in preMerge)
            {
                // Duration is passed by reference, so the summon message below goes at whatever
                // time these merged shots leave in it.
                MakeShotAndMerge(execution, duel, ref duration);
            }

            messages.Add(duration, new AgamottoSummonTokenTriggerMessage
            {
                From = from,
                Targets = targets,
                Trigger = trigger
            });
            duration += trigger.Duration;
        }
    }
}
