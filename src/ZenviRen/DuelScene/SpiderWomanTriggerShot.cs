/*
 * Posts a hit-blink start effect and a message carrying the source and the targets at the shot's
 * start, then lasts trigger.Duration.
 */
using ZenviRen.Presentation;
using ZenviRen.Data;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class SpiderWomanTriggerMessage:TriggerPresentationMessageBase {
        /// <summary>
        /// SpiderWomanTriggerShot never assigns this field.
        /// </summary>
        public Slot To;

    }
    public class SpiderWomanTriggerShot:TriggerShotBase {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpiderWomanTriggerShot(TriggerPresentationData trigger , Slot from , List<Slot> targets) {
            {
                this.messages.Add(this.duration , 
                    new TriggerStartEffect() {From = from ,Trigger = trigger , HitBlinkList = targets});
                this.messages.Add(this.duration , 
                    new SpiderWomanTriggerMessage() {Trigger = trigger , Targets = targets , From = from});
            }
            this.duration += trigger.Duration;
        }
    }
}
