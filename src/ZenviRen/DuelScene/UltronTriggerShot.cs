using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Shot type for the Ultron trigger.
    /// </summary>
    public class UltronTriggerShot : TriggerShotBase
    {
        /// <summary>
        /// The trigger start for the trigger's time, then what the trigger changed.
        /// </summary>
        public UltronTriggerShot(EvtaRel.Duel.Duel duel, ZenviRen.Data.TriggerPresentationData trigger, Slot from, EvtaRel.Duel.Execution.SetPlayerResourceCount setResourceExecution) : base(trigger)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
            duration += trigger.Duration;
            MakeShotAndMerge(setResourceExecution, duel, ref duration);
        }
    }
}
