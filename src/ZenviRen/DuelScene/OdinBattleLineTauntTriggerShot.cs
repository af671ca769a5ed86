using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class OdinBattleLineTauntTriggerShot : TriggerShotBase
    {
        /// <summary>
        /// Odin's taunt aimed at the leader; the shot lasts the trigger's time.
        /// </summary>
        public OdinBattleLineTauntTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, Slot from, Leader targetLeader) : base(trigger)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
            messages.Add(duration, new OdinBattleLineTauntTriggerMessage { Trigger = trigger, From = from });
            duration += trigger.Duration;
        }
    }
}
