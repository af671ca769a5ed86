/*
 * Holds the leader effect message that most leader skill shots here queue first. Also builds the
 * CaptainGallenia step: that effect, a blink on the targets and a buff message, then the trigger's
 * duration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using Object = UnityEngine.Object;

namespace ZenviRen.DuelScene
{
    public class LeaderCommonEffectTriggerMessage : PresentationMessageBase
    {
        public Slot From;
        public Leader Leader;

        public TriggerPresentationData Trigger;
    }
    
    public class CaptainGalleniaLeaderSkillTriggerShot : TriggerShotBase
    {
        /// <summary>
        /// The parameter order is trigger, targets, leader, which differs from the BlackPanther
        /// constructors, so callers must match it.
        /// </summary>
        public CaptainGalleniaLeaderSkillTriggerShot(TriggerPresentationData trigger,  List<Slot> targets, Leader from)
        {
            messages.Add(duration, new LeaderCommonEffectTriggerMessage { Leader = from, Trigger = trigger});
            messages.Add(duration, new TriggerStartEffect { Trigger = trigger,EffectBlinkList = targets});
            messages.Add(duration, new BuffTriggerMessage { Trigger = trigger, Targets = targets });
            duration += trigger.Duration;
        }
    }
}
