using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// Carries no messages of its own, so it takes only the base duration.
    /// </summary>
    public class SimpleWhiteBlinkTriggerShot : TriggerShotBase
    {
        /// <summary>
        /// Blinks only the source slot white, with no trigger timing.
        /// </summary>
        public SimpleWhiteBlinkTriggerShot(ZenviRen.DuelScene.Slot from)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = null });
        }

    }
}
