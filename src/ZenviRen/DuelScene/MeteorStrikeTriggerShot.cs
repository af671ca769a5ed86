/*
 * Queues a start effect that hit-blinks the targets and the Meteor Strike message at the same
 * current offset, then extends the shot by trigger.Duration, so its length does not depend on how
 * many targets there are.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 메테오 스트라이크
    /// </summary>
    public class MeteorStrikeTriggerShot : TriggerShotBase
    {
        public MeteorStrikeTriggerShot(TriggerPresentationData trigger, List<Slot> targets) :
            base(trigger)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                HitBlinkList = targets,
                Trigger = trigger,
            });
			messages.Add(duration, new MeteorStrikeTriggerMessage
            {
                Trigger = trigger,
                Targets = targets,
            });

            duration += trigger.Duration;
        }
    }
}
