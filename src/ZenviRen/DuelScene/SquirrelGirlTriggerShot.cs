/*
 * Queues a start effect and a trigger message from the source slot at the same offset, with no
 * targets, and lasts the trigger's Duration.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class SquirrelGirlTriggerMessage : TriggerPresentationMessageBase { }
    
    public class SquirrelGirlTriggerShot : TriggerShotBase
    {
        public SquirrelGirlTriggerShot(TriggerPresentationData trigger, Slot from)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
            messages.Add(duration, new SquirrelGirlTriggerMessage { From = from, Trigger = trigger });
            duration += trigger.Duration;
        }

    }
}
