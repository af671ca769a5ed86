/*
 * Declares an empty slot-break message and Rhino's trigger shot. The shot queues the start effect,
 * waits the trigger's SlotBreakStartTime, and then queues the break message for the locked slots.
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
    public class BreakSlotTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class RhinoTriggerShot_Remake : TriggerShotBase
    {
        public RhinoTriggerShot_Remake(TriggerPresentationData trigger, Slot from, List<Slot> lockSlotList)
        {
            messages.Add(duration, new TriggerStartEffect()
            {
                From = from,
                Trigger = trigger
            });
            // The shot ends when the break message fires. With SlotBreakStartTime 0.7, it lasts
            // 0.7.
            duration += trigger.TriggerTiming["SlotBreakStartTime"];
            messages.Add(duration, new BreakSlotTriggerMessage()
            {
                Trigger = trigger,
                Targets = lockSlotList,
            });
        }
    }
}
