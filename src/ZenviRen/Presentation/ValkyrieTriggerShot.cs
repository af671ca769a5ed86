/*
 * Plays the Valkyrie trigger. A start effect that blinks the target slots and the Valkyrie message
 * carrying them are queued at the same moment, then the shot grows by trigger.Duration.
 */
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using System.Collections.Generic;
using Slot = ZenviRen.DuelScene.Slot;

namespace ZenviRen.Presentation
{
    public class ValkyrieTriggerShot : TriggerShotBase
    {
        public ValkyrieTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            messages.Add(duration, new TriggerStartEffect()
            {
                From = from,
                Trigger = trigger,
                EffectBlinkList = targets
            });

            // Both messages hold the same targets list reference.
            messages.Add(duration, new ValkyrieTriggerMessage()
            {
                From = from,
                Trigger = trigger,
                Targets = targets
            });

            duration += trigger.Duration;

        }
    }
}
