/*
 * Schedules a start effect that blinks the targets and a message carrying the targets plus the
 * characters to remove, both at the shot's starting offset. The shot then lasts the trigger's
 * TotalDuration timing plus 0.1s.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class CloakTriggerMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// Filled straight from the constructor argument; assigning the list stores a reference to
        /// the caller's list.
        /// </summary>
        public List<RemoveCharacter> RemoveCharacters;
    }
    
    public class CloakTriggerShot : TriggerShotBase
    {
        public CloakTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, List<RemoveCharacter> removeCharacters)
        {
            messages.Add(
                duration,
                new TriggerStartEffect
                {
                    From = from,
                    Trigger = trigger,
                    HitBlinkList = targets,
                }
            );
            
            messages.Add(
                duration,
                new CloakTriggerMessage
                {
                    From = from,
                    Targets = targets,
                    Trigger = trigger,
                    RemoveCharacters = removeCharacters,
                }
            );
            
            // E.g. TotalDuration 1.5 gives a length of 1.6.
            duration += trigger.TriggerTiming["TotalDuration"] + 0.1f;
        }
    }
}
