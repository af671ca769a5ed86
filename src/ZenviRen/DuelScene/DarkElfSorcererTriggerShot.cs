/*
 * Presents this trigger as two messages posted at the shot's start: a start effect that blinks all
 * targets as hit, and a message with no extra fields that names the source and the targets. The
 * shot then lasts exactly trigger.Duration, with no per-target timing.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene {
    public class DarkElfSorcererTriggerMessage:TriggerPresentationMessageBase {
        
    }

    public class DarkElfSorcererTriggerShot:TriggerShotBase {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DarkElfSorcererTriggerShot(TriggerPresentationData trigger , Slot from , List<Slot> targets) {
            {
                this.messages.Add(this.duration,new TriggerStartEffect(){From = from,Trigger = trigger , HitBlinkList = targets});
                this.messages.Add(this.duration , new DarkElfSorcererTriggerMessage() {Trigger = trigger, From = from, Targets = targets});
            }
            this.duration += trigger.Duration;
        }
    }
}
