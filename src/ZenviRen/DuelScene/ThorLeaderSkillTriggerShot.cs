using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class ThorLeaderSkillTriggerMessage : PresentationMessageBase
    {
        public Slot From;
        public Leader Leader;
        public List<Slot> Targets;

        public TriggerPresentationData Trigger;
    }

    public class ThorLeaderSkillTriggerShot : TriggerShotBase
    {
        /// <summary>
        /// Same start offset for all three messages; targets here blink as hits rather than as
        /// effect targets.
        /// </summary>
        public ThorLeaderSkillTriggerShot(TriggerPresentationData trigger, List<Slot> targets, Leader leader)
        {
            messages.Add(duration, new LeaderCommonEffectTriggerMessage { Leader = leader, Trigger = trigger});
            messages.Add(duration, new TriggerStartEffect { Trigger = trigger,HitBlinkList = targets});
            messages.Add(duration, new ThorLeaderSkillTriggerMessage { Trigger = trigger, Targets = targets, Leader = leader});
            // Step length is one trigger duration, so the playback waits for the whole skill
            // before moving on.
            duration += trigger.Duration;
        }
    }
}
