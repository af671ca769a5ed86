/*
 * Build, not the constructor, calls Scheduler.BeginInterrupt and then queues the mission start
 * popup message. It returns the unchanged duration.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class ShowMissionStartPopupShot : PresentationShotBase
    {
        public ShowMissionStartPopupShot()
        {
        }

        public override float Build()
        {
            Scheduler.BeginInterrupt();
            messages.Add(duration, new ShowMissionStartPopupMessage());
            return duration;
        }
    }
}
