using ZenviRen.Data;
using EvtaRel;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class LeaderDamageWhenCharacterLeaveShot_OnDamage : ZenviRen.Presentation.TriggerShotBase
    {
    }
}
