using ZenviRen.Data;
using EvtaRel;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class LeaderDamageWhenCharacterLeaveShot_Start : TriggerShotBase
    {
        /// <summary>
        /// The condition is put on: the trigger start alone, for the trigger's time.
        /// </summary>
        public LeaderDamageWhenCharacterLeaveShot_Start(ZenviRen.Data.TriggerPresentationData trigger) : base(trigger)
        {
            messages.Add(duration, new TriggerStartEffect { Trigger = trigger });
            duration += trigger.Duration;
        }
    }
}
