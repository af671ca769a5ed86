/*
 * Queues an effect-blink start effect over the targets and the Combined Willpower message at the
 * current offset; no source slot is involved. The shot then grows by the trigger's Duration.
 */
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;
using ZenviRen.Data;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public class CombinedWillpowerTriggerShot : TriggerShotBase
    {
        public CombinedWillpowerTriggerShot(TriggerPresentationData trigger, List<Slot> targets) :
            base(trigger)
        {
			messages.Add(duration, new TriggerStartEffect
			{
				EffectBlinkList = targets,
				Trigger = trigger,
			});
			messages.Add(duration, new CombinedWillpowerTriggerMessage
            {
                Targets = targets,
                Trigger = trigger
            });
            duration += trigger.Duration;
        }
    }
}
