/*
 * Queues a target-blinking start effect and a message for the same targets at one offset, then
 * ends the shot half a second after HitStartTime.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class ShockerTriggerMessage : TriggerPresentationMessageBase {
        /// <summary>
        /// Not set by ShockerTriggerShot, which fills in only From, Targets and Trigger.
        /// </summary>
        public Slot To;
 }
    
    public class ShockerTriggerShot : TriggerShotBase
    {
        public ShockerTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            var finalDelayMessage = new ShockerTriggerMessage
            {
                From = from,
                Targets = targets,
                Trigger = trigger
            };
            
            messages.Add(
                duration,
                new TriggerStartEffect
                {
                    From = from,
                    Trigger = trigger,
                    HitBlinkList = targets,
                }
            );
            
            messages.Add(duration, finalDelayMessage);
            // Reads the timing through the message's Trigger, the same object as trigger; e.g.
            // HitStartTime 0.6 gives 1.1.
            duration += finalDelayMessage.Trigger.TriggerTiming["HitStartTime"] + 0.5f;
        }
    }
}
