/*
 * Builds the SpiderMan leader skill step. The skill message carries the caster's resource
 * execution; after the trigger's duration, each side's resource execution becomes a shot merged
 * into this one.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;


namespace ZenviRen.DuelScene
{
    public class SpiderManLeaderSkillTriggerMessage : PresentationMessageBase
    {
        public TriggerPresentationData Trigger;

        public SetPlayerResourceCount SetResource;
    }
    class SpiderManLeaderSkillTriggerShot : UnrolledShotBase
    {
        /// <summary>
        /// The leader skill with the caster's resource change, then both players' resource changes.
        /// </summary>
        public SpiderManLeaderSkillTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, Leader targetLeader, EvtaRel.Duel.Execution.SetPlayerResourceCount myResourceExecution, EvtaRel.Duel.Execution.SetPlayerResourceCount oppositeResourceExecution, EvtaRel.Duel.Duel duel) : base(trigger)
        {
            // The message holds the same myResourceExecution that is merged below, even when that
            // execution is null.
            messages.Add(duration, new SpiderManLeaderSkillTriggerMessage { Trigger = trigger, SetResource = myResourceExecution });
            duration += trigger.Duration;
            // A null execution is skipped. MakeShotAndMerge takes duration by ref and may move it,
            // so the opposite side's call sees any advance made by the caster's.
            if (myResourceExecution != null)
                MakeShotAndMerge(myResourceExecution, duel, ref duration);
            if (oppositeResourceExecution != null)
                MakeShotAndMerge(oppositeResourceExecution, duel, ref duration);
        }
    }
}
