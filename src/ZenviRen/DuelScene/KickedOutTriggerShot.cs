/*
 * Queues a start effect that hit-blinks the targets and a KickedOutTriggeMessage for them, both at
 * the current offset.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenviRen.Presentation;

using Melvezo;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 슬롯 5초 동안 해체
    /// </summary>
    public class KickedOutTriggerShot : TriggerShotBase
    {
        public KickedOutTriggerShot(TriggerPresentationData trigger, List<Slot> targets) :
            base(trigger)
        {
            var timing = trigger.TriggerTiming;
            messages.Add(duration, new TriggerStartEffect
            {
                HitBlinkList = targets,
                Trigger = trigger,
            });
            messages.Add(duration, new KickedOutTriggeMessage
            {
                Targets = targets,
                Trigger = trigger
            });
            // Length is taken from the SlotBreakTime timing entry rather than trigger.Duration or
            // TotalDuration.
            duration += timing["SlotBreakTime"];
        }
    }
}
