/*
 * Builds a combine trigger's presentation: a start effect on the source and a trigger message from
 * the source to its targets, both keyed at the current duration, after which duration advances by
 * the trigger length.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class AgamottoCloneCombineTriggerMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// Holds a removal built with PlayPresentation off; the shot attaches it here instead of
        /// adding it to messages as its own entry.
        /// </summary>
        public PresentationMessageBase RemoveCharacterMessage;
    }

    public class AgamottoCloneCombineTriggerShot : TriggerShotBase
    {
        public AgamottoCloneCombineTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, 
            RemoveCharacter removeCharacter, Duel duel)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                From = from,
                Trigger = trigger,
            });

            var rcm = new RemoveCharacterMessage()
            {
                CardID = removeCharacter.CardId,
                SlotEnum = removeCharacter.SlotEnum,
                PlayPresentation = false,
            };

            messages.Add(duration, new AgamottoCloneCombineTriggerMessage
            {
                From = from,
                Targets = targets,
                Trigger = trigger,
                RemoveCharacterMessage = rcm,
            });
            duration += trigger.Duration;
        }
    }
}
