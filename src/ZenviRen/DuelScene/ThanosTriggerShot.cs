/*
 * Declares two shots that share ThanosTriggerMessage and one length formula: start offset, plus
 * one delay per extra target, plus one effect duration. ThanosTriggerShot queues the blinking
 * start effect and the message. AgamottoTriggerShot does the same and also merges a resource-count
 * execution at ResourceDecreaseTiming through MakeShotAndMerge.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class ThanosTriggerMessage : TriggerPresentationMessageBase
    {
    }
    
    public class ThanosTriggerShot : TriggerShotBase
    {
        public ThanosTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            messages.Add(
                duration,
                new TriggerStartEffect
                {
                    From = from,
                    HitBlinkList = targets,
                    Trigger = trigger,
                }
            );
            
            var thanosMessage = new ThanosTriggerMessage
            {
                From = from,
                Trigger = trigger,
                Targets = targets,
            };
            
            messages.Add(duration, thanosMessage);
            
            // E.g. EachEffectStartTime 0.5, EachEffectDelay 0.2, EachEffectDuration 1.0 with 3
            // targets: 0.5 + 0.2 * 2 + 1.0 = 1.9. Mathf.Max keeps the delay term at zero for an
            // empty list instead of subtracting a delay.
            duration += trigger.TriggerTiming["EachEffectStartTime"] + trigger.TriggerTiming["EachEffectDelay"] * Mathf.Max(0, targets.Count - 1) + trigger.TriggerTiming["EachEffectDuration"];
        }
    }
    
    public class AgamottoTriggerShot : TriggerShotBase
    {
        public AgamottoTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, EvtaRel.Duel.Execution.SetPlayerResourceCount resourceExecution, Duel duel)
        {
            messages.Add(
                duration,
                new TriggerStartEffect
                {
                    From = from,
                    HitBlinkList = targets,
                    Trigger = trigger,
                }
            );
            
            // リソース減少
            var d = trigger.TriggerTiming["ResourceDecreaseTiming"];
            // Uses a local offset d, so the resource shot starts at ResourceDecreaseTiming; the
            // final d is not read back into duration.
            MakeShotAndMerge(resourceExecution, duel, ref d);
            
            // サノス
            var thanosMessage = new ThanosTriggerMessage
            {
                From = from,
                Trigger = trigger,
                Targets = targets,
            };
            
            messages.Add(duration, thanosMessage);
            
            duration += trigger.TriggerTiming["EachEffectStartTime"] + trigger.TriggerTiming["EachEffectDelay"] * Mathf.Max(0, targets.Count - 1) + trigger.TriggerTiming["EachEffectDuration"];
        }
    }
}
