/*
 * Declares a hit message type with no extra fields, and a shot that posts it together with a start
 * effect blinking all targets as hit, both at the shot's start. The shot lasts trigger.Duration.
 * The hit message carries no source slot, only the targets.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene {
    public class SimpleHitMessage : TriggerPresentationMessageBase {
        
    }

    public class MsGalleniaTriggerShot : TriggerShotBase {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MsGalleniaTriggerShot(TriggerPresentationData trigger , Slot from , List<Slot> targets) {
            {
                this.messages.Add(this.duration,new TriggerStartEffect() {From = from , Trigger = trigger , HitBlinkList = targets});
                this.messages.Add(this.duration , new SimpleHitMessage() {Trigger = trigger , Targets = targets});
            }
            this.duration += trigger.Duration;
        }
    }
    
    
}
