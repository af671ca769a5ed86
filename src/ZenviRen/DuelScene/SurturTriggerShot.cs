/*
 * Builds the Surtur trigger shot: the start effect and the Surtur message are queued together,
 * lasting the trigger's whole Duration.
 */
using ZenviRen.Data;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class SurturTriggerShot : TriggerShotBase
    {
        public SurturTriggerShot(TriggerPresentationData trigger, Slot from)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
            messages.Add(duration, new SurturTriggerMessage { From = from, Trigger = trigger });
            duration += trigger.Duration;
        }

    }
}
