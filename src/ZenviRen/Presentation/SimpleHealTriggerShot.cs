/*
 * Plays a simple heal. The start effect and the heal message, both naming only the source slot,
 * are queued together, and the shot then lasts the trigger's duration.
 */
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using Slot = ZenviRen.DuelScene.Slot;

namespace ZenviRen.Presentation
{
    public class SimpleHealTriggerShot : TriggerShotBase
    {
        public SimpleHealTriggerShot(TriggerPresentationData trigger, Slot from)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
            messages.Add(duration, new SimpleHealTriggerMessage { From = from, Trigger = trigger });
            duration += trigger.Duration;
        }

    }
}
