/*
 * Plays a reduced trigger with no trigger data. It queues a start effect on the source slot and,
 * 0.5 later, a hit blink on the targets if there are any.
 */
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using System.Collections.Generic;
using Slot = ZenviRen.DuelScene.Slot;

namespace ZenviRen.Presentation
{
    public class LowQualityDefaultShot : TriggerShotBase
    {
        public LowQualityDefaultShot(Slot from, List<Slot> targets)
        {
            messages.Add(duration, new TriggerStartEffect()
            {
                From = from,
            });
            duration += 0.5f;
            if (targets.Count > 0)
            {

                messages.Add(duration, new TriggerStartEffect()
                {
                    HitBlinkList = targets,
                });
                // The shot lasts 1.1 with targets (0.5 + 0.6) and 0.5 without. An empty list skips
                // the blink.
                duration += 0.6f;
            }

        }
    }
}
