/*
 * Queues a hit-blink start effect and a trigger message at the same duration, then advances
 * duration by the trigger's length. The removals travel inside the message instead of being queued
 * as separate removal messages.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class BlackoutTriggerMessage : TriggerPresentationMessageBase
    {
        public Slot To;

        /// <summary>
        /// Holds the caller's list itself, not a copy, so later changes to that list show through
        /// the message.
        /// </summary>
        public List<RemoveCharacter> RemoveCharacters;
    }

    public class BlackoutTriggerShot : TriggerShotBase
    {
        public BlackoutTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets,
            List<RemoveCharacter> removeCharacters)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                From = from,
                Trigger = trigger,
                HitBlinkList = targets
            });
            messages.Add(duration, new BlackoutTriggerMessage
            {
                From = from,
                Targets = targets,
                Trigger = trigger,
                RemoveCharacters = removeCharacters
            });
            duration += trigger.Duration;
        }
    }
}
