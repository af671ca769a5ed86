/*
 * Builds the transform presentation. The start effect and a transform message go at the same time,
 * with the message holding the before and after card names, looked up in the duel by card id. The
 * resource-count change is merged in afterward.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class BruceBannerTransformTriggerShot : TriggerShotBase
    {
        /// <summary>
        /// The transform of the card in from (names before and after), then the resources it got.
        /// </summary>
        public BruceBannerTransformTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, Slot from, EvtaRel.Duel.Execution.SetPlayerResourceCount setResourceExecution, EvtaRel.Duel.Duel duel, EvtaRel.Duel.Execution.TransformCharacter transformExecution) : base(trigger)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
            messages.Add(duration, new BruceBannerTransformTriggerMessage
            {
                Trigger = trigger, From = from,
                OriginName = duel.FindCardDesc(transformExecution.TargetCharacterId).Name,
                TargetName = duel.FindCardDesc(transformExecution.TransformCardId).Name,
            });
            duration += trigger.Duration;
            // Merged only after the trigger duration is added, so the resource change starts after
            // the transform's span rather than alongside it.
            MakeShotAndMerge(setResourceExecution, duel, ref duration);
        }
    }
}
