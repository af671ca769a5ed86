/*
 * Builds the MWF variant of the BlackPanther leader skill step. The shared leader effect, a blink
 * on the targets and the skill message all start at the current offset, and the step then lasts
 * the trigger's duration.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using DG.Tweening;
using Object = UnityEngine.Object;

namespace ZenviRen.DuelScene
{
    public class BlackPantherMWFLeaderSkillTriggerMessage : PresentationMessageBase
    {
        public Slot From;
        public Leader Leader;
        public List<Slot> Targets;

        public TriggerPresentationData Trigger;
    }
    public class BlackPantherMWFLeaderSkillTriggerShot : TriggerShotBase
    {
        public BlackPantherMWFLeaderSkillTriggerShot(TriggerPresentationData trigger, Leader leader, List<Slot> targets)
        {
            messages.Add(duration, new LeaderCommonEffectTriggerMessage { Leader = leader, Trigger = trigger});
            // The targets go in HitBlinkList, whereas the buff-style shots (CaptainGallenia,
            // Venom) fill EffectBlinkList.
            messages.Add(duration, new TriggerStartEffect { Trigger = trigger, HitBlinkList = targets});
            messages.Add(duration, new BlackPantherMWFLeaderSkillTriggerMessage { Trigger = trigger,Leader = leader, Targets = targets});
            duration += trigger.Duration;
        }
    }
}
