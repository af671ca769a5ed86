/*
 * Builds the Thanos leader skill step. The shared leader effect, a hit blink on the targets and
 * the Thanos message with targets and leader all start at the current offset, and the step then
 * lasts the trigger's duration.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class ThanosLeaderSkillTriggerMessage : PresentationMessageBase
    {
        public Leader Leader;
        public List<Slot> Targets;

        public TriggerPresentationData Trigger;
    }
    
    /// <summary>
    /// Queues three messages at one offset: the shared leader effect, a hit blink over the target
    /// slots and the Thor message with leader and targets. It then advances the offset by the
    /// trigger's duration.
    /// </summary>
    public class ThanosLeaderSkillTriggerShot : TriggerShotBase
    {
        public ThanosLeaderSkillTriggerShot(TriggerPresentationData trigger, List<Slot> targets, Leader leader)
        {
            messages.Add(duration, new LeaderCommonEffectTriggerMessage { Leader = leader, Trigger = trigger });
            messages.Add(duration, new TriggerStartEffect { Trigger = trigger,HitBlinkList = targets  });
            messages.Add(duration, new ThanosLeaderSkillTriggerMessage { Trigger = trigger, Targets = targets, Leader = leader });
            duration += trigger.Duration;
        }
    }
}
