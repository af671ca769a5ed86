/*
 * Posts a start effect and a block-attack message, both from the source slot at the shot's start,
 * and makes the shot last trigger.Duration; no targets are involved.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene {
    public class SpiderManPunkBlockAttackTriggerMessage:TriggerPresentationMessageBase {
        
    }
    public class SpiderManPunkBlockAttackTriggerShot:TriggerShotBase {
        
        public SpiderManPunkBlockAttackTriggerShot(TriggerPresentationData trigger, Slot from)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
            messages.Add(duration, new SpiderManPunkBlockAttackTriggerMessage { From = from, Trigger = trigger });
            duration += trigger.Duration;
        }

    }
}
