/*
 * Queues a start effect and a message carrying the targets and the characters to remove, both at
 * the first offset. The shot is sized to the TotalDuration timing.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class ShroudTriggerMessage : TriggerPresentationMessageBase
    {
        public List<RemoveCharacter> RemoveCharacters;
    }
    public class ShroudTriggerShot : TriggerShotBase
    {
        /// <summary>
        /// The start effect receives the targets through EffectBlinkList rather than HitBlinkList.
        /// </summary>
        public ShroudTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, List<RemoveCharacter> removeCharacters)
        {
            // 前エフェクト(顔面)
            messages.Add(
                duration,
                new TriggerStartEffect
                {
                    From = from,
                    Trigger = trigger,
                    EffectBlinkList = targets,
                }
            );
            
            messages.Add(
                duration,
                new ShroudTriggerMessage
                {
                    From = from,
                    Targets = targets,
                    Trigger = trigger,
                    RemoveCharacters = removeCharacters,
                }
            );
            
            // No 0.1s padding is added here, unlike CloakTriggerShot; e.g. TotalDuration 1.5 gives
            // 1.5.
            duration += trigger.TriggerTiming["TotalDuration"];
        }
    }
}
