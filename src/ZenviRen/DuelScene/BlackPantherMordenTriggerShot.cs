/*
 * Declares three trigger message types that add no fields, and one shot. That shot posts the
 * kinetic energy message and a hit-blink start effect at the same time, then lasts
 * trigger.Duration. Unlike most shots here, the start effect has no From set, so only the message
 * names the center slot.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene {
    public class BlackPantherModernStartTriggerMessage : TriggerPresentationMessageBase {
        //none
    }

    public class BlackPantherModernTriggerMessage : TriggerPresentationMessageBase {
        //none
    }

    public class KineticEnergyTriggerMessage:TriggerPresentationMessageBase {
        //none
    }
    public class KineticEnergyTriggerShot:TriggerShotBase {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KineticEnergyTriggerShot(TriggerPresentationData trigger , Slot centerSlot , List<Slot> targets) {
            {
                this.messages.Add(this.duration , new KineticEnergyTriggerMessage() {Trigger = trigger ,From = centerSlot , Targets = targets});
                // HitBlinkList and the message's Targets share one list instance, so a change to
                // either list shows in both.
                this.messages.Add(this.duration , new TriggerStartEffect(){Trigger = trigger , HitBlinkList = targets});
            }
            this.duration += trigger.Duration;
        }
    }
}
