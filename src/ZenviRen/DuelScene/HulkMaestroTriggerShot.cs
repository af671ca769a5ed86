/*
 * Posts a start effect from the source slot, with no blink list, and an attack-around message
 * carrying the targets, both at the shot's start. The shot then lasts trigger.Duration, and the
 * targets reach the presentation only through the message.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene {
    public class HulkMaestroAttackAroundTriggerMessage:TriggerPresentationMessageBase {
            
    }
    public class HulkMaestroAttackAroundTriggerShot:TriggerShotBase {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HulkMaestroAttackAroundTriggerShot(TriggerPresentationData trigger , Slot from , List<Slot> targets) {
            {
                this.messages.Add(this.duration , new TriggerStartEffect() {From = from , Trigger = trigger});
                this.messages.Add(this.duration,
                    new HulkMaestroAttackAroundTriggerMessage() {Trigger = trigger, From = from, Targets = targets});
            }
            this.duration += trigger.Duration;
        }
    }
}
