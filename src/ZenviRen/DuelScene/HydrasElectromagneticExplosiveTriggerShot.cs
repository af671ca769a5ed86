/*
 * Queues a start effect that hit-blinks every target together with the explosive's message at the
 * current offset, then extends the shot by trigger.Duration; there is no source slot, so both
 * messages carry only the trigger and targets.
 */
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;
using ZenviRen.Data;
using Melvezo;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 히드라스 전자기 폭발 효과
    /// </summary>
    public class HydrasElectromagneticExplosiveTriggerShot : TriggerShotBase
    {
        public HydrasElectromagneticExplosiveTriggerShot(TriggerPresentationData trigger, List<Slot> targets) :
            base(trigger)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                HitBlinkList = targets,
                Trigger = trigger,
            });
            messages.Add(duration, new HydrasElectromagneticExplosiveTriggerMessage
            {
                Trigger = trigger,
                Targets = targets
            });
            duration += trigger.Duration;
        }
    }
}
