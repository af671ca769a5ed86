using ZenviRen.Data;
using EvtaRel;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class LeaderDamageWhenCharacterLeaveShot_OnDamage : TriggerShotBase
    {
        /// <summary>
        /// A character leaves the slot: its leader is hit; the shot lasts the leader hit time.
        /// </summary>
        public LeaderDamageWhenCharacterLeaveShot_OnDamage(ZenviRen.Data.TriggerPresentationData trigger, Slot slot, Leader leader) : base(trigger)
        {
            messages.Add(duration, new TriggerStartEffect { From = slot, Trigger = trigger });
            messages.Add(duration, new HitLeaderMessage { Player = leader.PlayerNo });
            duration += ZenviRen.Data.DB.PresentationDataRepository.Data.Leader.LeaderHitDuration;
        }
    }
}
