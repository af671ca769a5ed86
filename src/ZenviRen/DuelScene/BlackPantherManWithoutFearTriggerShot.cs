/*
 * Builds this trigger's presentation from two messages posted at the same moment: a start effect
 * that blinks every target as hit, and a dedicated message carrying the source and the targets.
 * The shot then lasts trigger.Duration.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Adds no fields to its base, so only its type sets it apart from other trigger messages.
    /// </summary>
    public class BlackPantherManWithoutFearTriggerMessage:TriggerPresentationMessageBase {
        
    }

    public class BlackPantherManWithoutFearTriggerShot:TriggerShotBase {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlackPantherManWithoutFearTriggerShot(TriggerPresentationData trigger , Slot from , List<Slot> targets) {
            {
                this.messages.Add(this.duration,new TriggerStartEffect(){From = from,Trigger = trigger , HitBlinkList = targets});
                this.messages.Add(this.duration , new BlackPantherManWithoutFearTriggerMessage() {From = from, Trigger = trigger, Targets = targets});
            }
            this.duration += trigger.Duration;
        }
    }
}
