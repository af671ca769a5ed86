using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.DuelScene;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// The trigger start, then the gathered resources.
    /// </summary>
    public class FoggyNelsonGatherResourceTriggerShot : TriggerShotBase
    {
        /// <summary>
        /// The trigger start for the trigger's time, then what the trigger changed.
        /// </summary>
        public FoggyNelsonGatherResourceTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, Slot from, EvtaRel.Duel.Execution.SetPlayerResourceCount getResourceExecution) : base(trigger)
        {
            var duel = Melvezo.GameSystem.FindModule<DuelModule>().Duel;
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
            duration += trigger.Duration;
            MakeShotAndMerge(getResourceExecution, duel, ref duration);
        }
    }
}
