/*
 * Builds the BlackPanther leader skill step. At the shot's current offset it queues the shared
 * leader effect and a skill message holding the leader and the target slots.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using Object = UnityEngine.Object;

namespace ZenviRen.DuelScene
{
    public class BlackPantherLeaderSkillTriggerMessage : PresentationMessageBase
    {
        public Leader Leader;
        public List<Slot> Targets;

        public TriggerPresentationData Trigger;
    }
    class BlackPantherLeaderSkillTriggerShot : TriggerShotBase
    {
        public BlackPantherLeaderSkillTriggerShot(TriggerPresentationData trigger, Leader leader, List<Slot> targets)
        {

            messages.Add(duration, new LeaderCommonEffectTriggerMessage { Leader = leader, Trigger = trigger });
            messages.Add(duration, new BlackPantherLeaderSkillTriggerMessage { Trigger = trigger, Leader = leader, Targets = targets });
            // The offset grows only after both Adds, so both messages start together and the next
            // step waits the trigger's duration.
            duration += trigger.Duration;
        }
    }
}
