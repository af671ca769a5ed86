/*
 * Posts a start effect that blinks the targets through EffectBlinkList rather than HitBlinkList,
 * plus a message carrying the source and the targets, both at the shot's start. The shot then
 * lasts trigger.Duration.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class IronManBlackGoldTriggerMessage:TriggerPresentationMessageBase {
        
    }

    public class IronManBlackGoldTriggerShot:TriggerShotBase {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IronManBlackGoldTriggerShot(TriggerPresentationData trigger , Slot from , List<Slot> targets) {
            {
                this.messages.Add(this.duration, new TriggerStartEffect(){From = from,Trigger = trigger , EffectBlinkList = targets});
                this.messages.Add(this.duration , new IronManBlackGoldTriggerMessage() {Trigger = trigger , Targets = targets , From = from});
            }
            this.duration += trigger.Duration;
        }
    }
}
