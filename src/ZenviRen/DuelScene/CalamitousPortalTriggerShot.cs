/*
 * Queues a start effect that hit-blinks the targets alongside the Calamitous Portal message, both
 * at the shot's current offset, and then extends the shot by the trigger's Duration so the shot's
 * length covers this trigger.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 우주 인식 회귀자의 공격력이 증가 한다.
    /// </summary>
    public class CalamitousPortalTriggerShot : TriggerShotBase
    {
        public CalamitousPortalTriggerShot(TriggerPresentationData trigger, List<Slot> targets) :
            base(trigger)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                HitBlinkList = targets,
                Trigger = trigger
            });

            messages.Add(duration, new CalamitousPortalTriggerMessage
            {
                Targets = targets,
                Trigger = trigger
            });
            duration += trigger.Duration;
        }
    }
}
