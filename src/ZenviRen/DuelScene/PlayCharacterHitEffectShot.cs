/*
 * Plays a generic hit on the target slots: a hit blink first, then a simple magic message 0.6
 * later. Its hit delay of 1 is also added, so the step lasts 1.6.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class PlayCharacterHitEffectShot : PresentationShotBase
    {
        public PlayCharacterHitEffectShot(List<Slot> targets)
        {
           
            var emptyTrigger = new TriggerPresentationData(string.Empty);
            
            //Effect
            messages.Add(duration, new TriggerStartEffect {Trigger = emptyTrigger, HitBlinkList = targets});
            duration += 0.6f;
            var hitDelay = 1f;
            
            messages.Add(duration, new TriggerShotModule.SimpleMagicMessage {Targets = targets, Trigger = emptyTrigger, HitDelay = hitDelay});
            duration += hitDelay;
       }
    }
}
