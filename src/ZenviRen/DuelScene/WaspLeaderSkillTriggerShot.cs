/*
 * Plays the Wasp leader skill step. A hit blink on the target leader alone and the Wasp message
 * start at the current offset, then the step lasts the trigger's duration. No shared leader effect
 * is sent.
 */
using System;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ZenviRen.DuelScene
{
    public class WaspLeaderSkillTriggerMessage : PresentationMessageBase
    {
        public TriggerPresentationData Trigger;
    }

    public class WaspLeaderSkillTriggerShot : TriggerShotBase
    {
        public WaspLeaderSkillTriggerShot(TriggerPresentationData trigger, Leader targetLeader)
        {
            messages.Add(duration, new TriggerStartLeaderEffect { Trigger = trigger, HitBlinkList = new System.Collections.Generic.List<Leader> { targetLeader } });
            messages.Add(duration, new WaspLeaderSkillTriggerMessage { Trigger = trigger });
            duration += trigger.Duration;
        }
    }
}
